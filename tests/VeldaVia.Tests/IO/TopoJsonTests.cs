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
            Polygon parcel = Factory.CreatePolygon(
                Factory.CreateLinearRing(new[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(10, 10), new Coordinate(0, 10), new Coordinate(0, 0) }),
                new[] { Factory.CreateLinearRing(new[] { new Coordinate(2, 2), new Coordinate(2, 4), new Coordinate(4, 4), new Coordinate(2, 2) }) });
            MultiPolygon islands = Factory.CreateMultiPolygon(new[]
            {
                Factory.CreatePolygon(new[] { new Coordinate(20, 0), new Coordinate(21, 0), new Coordinate(21, 1), new Coordinate(20, 0) }),
                Factory.CreatePolygon(new[] { new Coordinate(30, 0), new Coordinate(31, 0), new Coordinate(31, 1), new Coordinate(30, 0) })
            });
            var layer = NewLayer("parcels", NewFeature(parcel, "OWNER", "张三", "AREA", 96.0), NewFeature(islands, "OWNER", "李四", "AREA", 1.0));
            string path = PathOf("parcels.json");

            var format = new TopoJSONFormatModel();
            Assert.True(format.Write(path, layer));
            FeatureLayerCollection read = new TopoJSONFormatModel().Read(path);

            FeatureLayer parcels = Assert.Single(read.FeatureLayers);
            Assert.Equal("parcels", parcels.LayerName);
            Assert.True(parcels.Features[0].Geometry.EqualsExact(parcel));
            Assert.True(parcels.Features[1].Geometry.EqualsExact(islands));
            Assert.Equal("李四", parcels.Features[1].Attributes["OWNER"]);
            Assert.Equal(96.0, parcels.Features[0].Attributes["AREA"]);
        }

        // A quantized topology as TopoJSON tools write it: delta-encoded arcs, one arc shared by two
        // polygons (the second takes it reversed, ~0 = -1).
        [Fact]
        public void Read_DecodesQuantizedSharedArcs()
        {
            string path = PathOf("fields.json",
                "{\"type\":\"Topology\",\"transform\":{\"scale\":[0.5,0.25],\"translate\":[100,30]}," +
                "\"objects\":{\"fields\":{\"type\":\"GeometryCollection\",\"geometries\":[" +
                "{\"type\":\"Polygon\",\"arcs\":[[0,1]],\"properties\":{\"NAME\":\"west\"}}," +
                "{\"type\":\"Polygon\",\"arcs\":[[2,-1]],\"properties\":{\"NAME\":\"east\"}}]}}," +
                "\"arcs\":[[[2,0],[0,4]],[[2,4],[-2,0],[0,-4],[2,0]],[[2,0],[2,0],[0,4],[-2,0]]]}");

            FeatureLayerCollection read = new TopoJSONFormatModel().Read(path);

            FeatureLayer polygons = Assert.Single(read.FeatureLayers);
            Assert.Equal("POLYGON ((101 30, 101 31, 100 31, 100 30, 101 30))", polygons.Features[0].Geometry.AsText());
            Assert.Equal("POLYGON ((101 30, 102 30, 102 31, 101 31, 101 30))", polygons.Features[1].Geometry.AsText());
            Assert.Equal("east", polygons.Features[1].Attributes["NAME"]);
        }
    }
}
