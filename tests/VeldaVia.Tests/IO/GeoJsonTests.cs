using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class GeoJsonTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        [Fact]
        public void WriteThenRead_KeepsGeometriesAttributesAndFieldTypes()
        {
            var layer = NewLayer("roads",
                NewFeature(Factory.CreateLineString(new[] { new Coordinate(116.1, 39.1), new Coordinate(116.2, 39.3) }), "NAME", "长安街", "LANES", 6L, "WIDTH", 30.5),
                NewFeature(Factory.CreateLineString(new[] { new Coordinate(116.4, 39.9), new Coordinate(116.5, 39.8) }), "NAME", "Ring 2", "LANES", 4L, "WIDTH", 22.25));
            string path = PathOf("out/roads.json");

            FileFormatModel writeFormat = FileFormatModel.GetFormat(".json");
            Assert.True(writeFormat.Write(path, layer));
            FeatureLayerCollection read = FileFormatModel.GetFormat(Path.GetExtension(path)).Read(path);

            FeatureLayer roads = Assert.Single(read.FeatureLayers);
            Assert.Equal("roads", roads.LayerName);
            Assert.Equal(OgcGeometryType.LineString, roads.GeometryType);
            Assert.Equal(2, roads.Features.Length);
            Assert.True(roads.Features[0].Geometry.EqualsExact(layer.Features[0].Geometry));
            Assert.Equal("长安街", roads.Features[0].Attributes["NAME"]);
            Assert.Equal(4L, roads.Features[1].Attributes["LANES"]);
            Assert.Equal(22.25, roads.Features[1].Attributes["WIDTH"]);
            Assert.Equal(new[] { "NAME", "LANES", "WIDTH" }, roads.Fields.Select(f => f.Name));
            Assert.Equal(new[] { typeof(string), typeof(long), typeof(double) }, roads.Fields.Select(f => f.Type));
        }

        // A layer whose file cannot be written gets no save path and no line saying it was written.
        [Fact]
        public void Write_IntoAMissingFolder_DoesNotReportTheLayerAsWritten()
        {
            var layer = NewLayer("roads", NewFeature(Factory.CreateLineString(new[] { new Coordinate(0, 0), new Coordinate(1, 1) }), "NAME", "G1"));
            FileFormatModel format = FileFormatModel.GetFormat(".geojson");

            format.Write(Path.Combine(Folder, "missing", "roads.geojson"), layer);

            Assert.Null(format.WritedFeatureLayerCollection.FeatureLayers.Last().SavePath);
            Assert.Contains(format.WriteLogs, l => l.Level == LogLevel.Error);
            Assert.DoesNotContain(format.WriteLogs, l => l.Message.StartsWith("已成功输出到"));
        }

        [Fact]
        public void OneFileWithSeveralGeometryTypes_GivesOneLayerPerType()
        {
            string path = PathOf("mixed.geojson",
                "{\"type\":\"FeatureCollection\",\"features\":[" +
                "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[1,2]},\"properties\":{\"ID\":1}}," +
                "{\"type\":\"Feature\",\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[0,0],[1,1]]},\"properties\":{\"ID\":2}}," +
                "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[3,4]},\"properties\":{\"ID\":3}}]}");

            FeatureLayerCollection read = FileFormatModel.GetFormat(".geojson").Read(path);

            Assert.Equal(new[] { "mixed-Point", "mixed-LineString" }, LayerNames(read));
            Assert.Equal(2, read.FeatureLayers[0].Features.Length);
        }

        // ClientCommon saves layers as a name -> GeoJSON text map and loads them back from one.
        [Fact]
        public void LayersAsTexts_RoundTripThroughTheReaderAndWriter()
        {
            var collection = new FeatureLayerCollection();
            collection.FeatureLayers.Add(NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(3, 4)), "DEPTH", 12.5)));
            collection.FeatureLayers.Add(NewLayer("lakes", NewFeature(Factory.CreatePolygon(new[] { new Coordinate(0, 0), new Coordinate(4, 0), new Coordinate(4, 4), new Coordinate(0, 0) }))));

            Dictionary<string, string> texts = new GeoJSONWriter(false).Write(collection);
            FeatureLayerCollection read = new GeoJSONReader().Read(texts);

            Assert.Equal(new[] { "wells", "lakes" }, texts.Keys);
            Assert.Equal(new[] { "wells", "lakes" }, LayerNames(read));
            Assert.Equal(12.5, read.FeatureLayers[0].Features[0].Attributes["DEPTH"]);
            Assert.Equal(OgcGeometryType.Polygon, read.FeatureLayers[1].GeometryType);
        }
    }
}
