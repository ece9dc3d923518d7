using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using VeldaVia.Coord;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class ShapefileTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        // CoordTrans constructors start with the licence check; this sets what the constructor sets after it.
        private static CoordTrans Cgcs2000ToGaussZone117()
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000, null, null, true);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000Proj, 3, 117.0, false);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, false);
            return coordTrans;
        }

        private static FeatureLayer WithFields(FeatureLayer layer, params (string Name, System.Type Type)[] fields)
        {
            foreach (var field in fields)
                layer.AddField(DbaseFieldDescriptor.GetDbaseField(field.Name, field.Type));
            return layer;
        }

        private static Polygon Square(double x, double y, double size)
        {
            return Factory.CreatePolygon(new[] { new Coordinate(x, y), new Coordinate(x + size, y), new Coordinate(x + size, y + size), new Coordinate(x, y + size), new Coordinate(x, y) });
        }

        // 117°E 30°N lies on the zone's central meridian: easting 500 km, northing the CGCS2000 meridian arc.
        [Fact]
        public void WriteWithReprojectionThenRead_KeepsGeometryAttributesAndProjection()
        {
            var parcel = Factory.CreatePolygon(Square(117.0, 30.0, 0.02).Shell, new[] { Square(117.005, 30.005, 0.005).Shell });
            var layer = WithFields(NewLayer("parcels",
                NewFeature(parcel, "NAME", "一号地", "LOTS", 3, "AREA", 12.5),
                NewFeature(Square(117.1, 30.1, 0.01), "NAME", "Lot 2", "LOTS", 1, "AREA", 0.25)),
                ("NAME", typeof(string)), ("LOTS", typeof(int)), ("AREA", typeof(double)));
            CoordTrans coordTrans = Cgcs2000ToGaussZone117();
            string path = PathOf("out/parcels.shp");

            FileFormatModel format = FileFormatModel.GetFormat(".shp");
            Assert.True(format.Write(path, layer, coordTrans));
            Geometry written = format.WritedFeatureLayerCollection.FeatureLayers.Last().Features[0].Geometry;
            FeatureLayerCollection read = FileFormatModel.GetFormat(Path.GetExtension(path)).Read(path);

            FeatureLayer parcels = Assert.Single(read.FeatureLayers);
            Assert.Equal("parcels", parcels.LayerName);
            Assert.Equal(2, parcels.Features.Length);
            Geometry first = parcels.Features[0].Geometry;
            Assert.True(first.EqualsTopologically(written));
            Assert.Equal(1, ((Polygon)first.GetGeometryN(0)).NumInteriorRings);
            Coordinate corner = first.Coordinates.OrderBy(c => c.X + c.Y).First();
            Assert.InRange(corner.X, 499999.999, 500000.001);
            Assert.InRange(corner.Y, 3320113.397, 3320113.399);
            Assert.Equal("一号地", parcels.Features[0].Attributes["NAME"]);
            Assert.Equal(1L, parcels.Features[1].Attributes["LOTS"]);
            Assert.Equal(0.25, parcels.Features[1].Attributes["AREA"]);
            Assert.Equal(new[] { "NAME", "LOTS", "AREA" }, parcels.Fields.Select(f => f.Name));
            Assert.Equal(coordTrans.ToCoordinateSystem.Info.WKT, File.ReadAllText(Path.ChangeExtension(path, ".prj")));
            Assert.Equal(coordTrans.ToCoordinateSystem.Info.WKT, format.Info.WKT);
        }

        // A layer whose shapefile cannot be written gets no save path and no line saying it was written.
        [Fact]
        public void Write_IntoAMissingFolder_DoesNotReportTheLayerAsWritten()
        {
            var layer = WithFields(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(1, 2)), "DEPTH", 12.5)), ("DEPTH", typeof(double)));
            FileFormatModel format = FileFormatModel.GetFormat(".shp");

            format.Write(Path.Combine(Folder, "missing", "wells.shp"), layer);

            Assert.Null(format.WritedFeatureLayerCollection.FeatureLayers.Last().SavePath);
            Assert.Contains(format.WriteLogs, l => l.Level == LogLevel.Warning);
            Assert.DoesNotContain(format.WriteLogs, l => l.Message.StartsWith("生成Shapefile文件完成"));
        }

        // A file path with an upper-case extension, or none, still gets its shapefile, named with ".shp".
        [Theory]
        [InlineData("wells.SHP")]
        [InlineData("wells")]
        public void Write_ToAPathWithoutLowerCaseShp_WritesTheShapefile(string fileName)
        {
            var layer = WithFields(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(1, 2)), "DEPTH", 12.5)), ("DEPTH", typeof(double)));
            FileFormatModel format = FileFormatModel.GetFormat(".shp");

            Assert.True(format.Write(PathOf(fileName), layer));

            Assert.Equal(PathOf("wells.shp"), format.WritedFeatureLayerCollection.FeatureLayers.Last().SavePath);
            FeatureLayerCollection read = format.Read(PathOf("wells.shp"));
            Assert.Equal(12.5, Assert.Single(read.FeatureLayers).Features[0].Attributes["DEPTH"]);
        }

        // A folder gets a subfolder named after the collection, with one shapefile per layer.
        [Fact]
        public void WriteSeveralLayersIntoAFolder_GivesOneShapefilePerLayer()
        {
            var collection = new FeatureLayerCollection("city");
            collection.FeatureLayers.Add(WithFields(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(1, 2)), "DEPTH", 12.5)), ("DEPTH", typeof(double))));
            collection.FeatureLayers.Add(WithFields(NewLayer("roads", NewFeature(Factory.CreateLineString(new[] { new Coordinate(0, 0), new Coordinate(3, 4) }), "NAME", "A1")), ("NAME", typeof(string))));

            Assert.True(FileFormatModel.GetFormat(".shp").Write(Folder, collection));

            FeatureLayerCollection read = FileFormatModel.GetFormat(".shp").Read(PathOf("city/wells.shp"), PathOf("city/roads.shp"));
            Assert.Equal(new[] { "wells", "roads" }, LayerNames(read));
            Assert.Equal(12.5, read.FeatureLayers[0].Features[0].Attributes["DEPTH"]);
            Assert.Equal(5.0, read.FeatureLayers[1].Features[0].Geometry.Length, 9);
        }
    }
}
