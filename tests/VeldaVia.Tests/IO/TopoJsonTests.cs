using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class TopoJsonTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        [Fact]
        public void WriteThenRead_KeepsPolygonsWithHolesAndAttributes()
        {
            // The inner ring makes this a polygon with a hole, so the round trip must keep
            // interior rings as well as the shell.
            Polygon parcel = Factory.CreatePolygon(
                Factory.CreateLinearRing(new[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(10, 10), new Coordinate(0, 10), new Coordinate(0, 0) }),
                new[] { Factory.CreateLinearRing(new[] { new Coordinate(2, 2), new Coordinate(2, 4), new Coordinate(4, 4), new Coordinate(2, 2) }) });
            MultiPolygon islands = Factory.CreateMultiPolygon(new[]
            {
                Factory.CreatePolygon(new[] { new Coordinate(20, 0), new Coordinate(21, 0), new Coordinate(21, 1), new Coordinate(20, 0) }),
                Factory.CreatePolygon(new[] { new Coordinate(116.4074, 39.9042), new Coordinate(117, 39.9042), new Coordinate(117, 40), new Coordinate(116.4074, 39.9042) })
            });
            // The non-ASCII owner names check that text encoding survives the write and read.
            var layer = NewLayer("parcels", NewFeature(parcel, "OWNER", "张三", "AREA", 96.0), NewFeature(islands, "OWNER", "李四", "AREA", 1.0));
            string path = PathOf("parcels.json");

            var format = new TopoJSONFormatModel();
            Assert.True(format.Write(path, layer));
            // A fresh model does the read, so nothing held by the writing instance can carry over.
            FeatureLayerCollection read = new TopoJSONFormatModel().Read(path);

            FeatureLayer parcels = Assert.Single(read.FeatureLayers);
            Assert.Equal("parcels", parcels.LayerName);
            // EqualsExact also compares vertex order, so feature order and ring order must both
            // come back unchanged.
            Assert.True(parcels.Features[0].Geometry.EqualsExact(parcel));
            Assert.True(parcels.Features[1].Geometry.EqualsExact(islands));
            Assert.Equal("李四", parcels.Features[1].Attributes["OWNER"]);
            // The attribute must come back as a double; an integer or a string would not equal
            // 96.0.
            Assert.Equal(96.0, parcels.Features[0].Attributes["AREA"]);

            // The geometries read keep their decimals through the GeoJSON writer.
            string geoJson = PathOf("parcels.geojson");
            Assert.True(FileFormatModel.GetFormat(".geojson").Write(geoJson, read));
            Assert.Contains("116.4074", File.ReadAllText(geoJson));
        }

        // The extension of the target is recognised whatever its case.
        [Fact]
        public void Write_ToAnUpperCaseJsonPath_WritesTheFile()
        {
            string path = PathOf("WELLS.JSON");

            Assert.True(new TopoJSONFormatModel().Write(path, NewLayer("wells", NewFeature(Factory.CreatePoint(new Coordinate(116.5, 39.25)), "NAME", "W1"))));

            FeatureLayer wells = Assert.Single(new TopoJSONFormatModel().Read(path).FeatureLayers);
            Assert.Equal("W1", wells.Features.Single().Attributes["NAME"]);
        }
    }
}
