using System.IO;
using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class KmlTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        private static FeatureLayerCollection Places()
        {
            var collection = new FeatureLayerCollection("places");
            collection.FeatureLayers.Add(NewLayer("wells",
                NewFeature(Factory.CreatePoint(new Coordinate(116.1, 39.2)), "TextString", "一号井", "DEPTH", 12.5),
                NewFeature(Factory.CreatePoint(new CoordinateZ(116.3, 39.4, 50)), "TextString", "Well 2", "DEPTH", 8.0)));
            collection.FeatureLayers.Add(NewLayer("roads",
                NewFeature(Factory.CreateLineString(new[] { new Coordinate(116.0, 39.0), new Coordinate(116.5, 39.5), new Coordinate(117.0, 39.5) }), "NAME", "G1")));
            var shell = Factory.CreateLinearRing(new[] { new Coordinate(0, 0), new Coordinate(10, 0), new Coordinate(10, 10), new Coordinate(0, 10), new Coordinate(0, 0) });
            var hole = Factory.CreateLinearRing(new[] { new Coordinate(4, 4), new Coordinate(6, 4), new Coordinate(6, 6), new Coordinate(4, 4) });
            collection.FeatureLayers.Add(NewLayer("lakes", NewFeature(Factory.CreatePolygon(shell, new[] { hole }), "NAME", "West Lake")));
            return collection;
        }

        // Each layer is a folder of placemarks; point names come back in the text field, 2D input gets height 0.
        [Theory]
        [InlineData(".kml")]
        [InlineData(".kmz")]
        public void WriteThenRead_KeepsLayersPointsLinesPolygonsAndNames(string extension)
        {
            string path = PathOf("out/places" + extension);

            Assert.True(FileFormatModel.GetFormat(extension).Write(path, Places()));
            byte[] written = File.ReadAllBytes(path);
            FeatureLayerCollection read = FileFormatModel.GetFormat(extension).Read(path);

            Assert.Equal(written, File.ReadAllBytes(path));
            Assert.Equal(new[] { "wells", "roads", "lakes" }, LayerNames(read));
            FeatureLayer wells = read.FeatureLayers[0];
            Assert.Equal(new[] { "一号井", "Well 2" }, wells.Features.Select(f => f.Attributes["TextString"]));
            Assert.Equal(new[] { 116.1, 39.2, 0 }, XYZ(wells.Features[0].Geometry.Coordinate));
            Assert.Equal(new[] { 116.3, 39.4, 50 }, XYZ(wells.Features[1].Geometry.Coordinate));
            Assert.Contains("\"DEPTH\":12.5", (string)wells.Features[0].Attributes["描述"]);
            Assert.True(read.FeatureLayers[1].Features[0].Geometry.EqualsExact(Places().FeatureLayers[1].Features[0].Geometry));
            var lake = (Polygon)read.FeatureLayers[2].Features[0].Geometry;
            Assert.True(lake.EqualsTopologically(Places().FeatureLayers[2].Features[0].Geometry));
            Assert.Equal(1, lake.NumInteriorRings);
        }

        // A comment before <kml>, after the XML declaration or as the first node, is not taken for the root.
        [Theory]
        [InlineData("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<!-- exported -->\n")]
        [InlineData("<!-- exported -->\n")]
        public void Kmz_WithACommentBeforeKml_IsRead(string prolog)
        {
            PathOf("kmz/doc.kml", prolog + "<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><Folder><name>wells</name>"
                + "<Placemark><name>W1</name><Point><coordinates>116.1,39.2,0</coordinates></Point></Placemark></Folder></Document></kml>");
            string path = PathOf("wells.kmz");
            System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(Folder, "kmz"), path);

            FeatureLayerCollection read = FileFormatModel.GetFormat(".kmz").Read(path);

            Assert.Equal(new[] { "wells" }, LayerNames(read));
            Assert.Equal(new[] { 116.1, 39.2, 0 }, XYZ(read.FeatureLayers[0].Features.Single().Geometry.Coordinate));
        }

        // With extended data on, the point's name field is written both as its name and as extended data.
        [Fact]
        public void ExtendedData_ComesBackAsAttributesWithoutLosingNamedPoints()
        {
            object setting = Settings.Default["IsWriteExtendedData"];
            Settings.Default["IsWriteExtendedData"] = true;
            try
            {
                string path = PathOf("places.kml");
                Assert.True(FileFormatModel.GetFormat(".kml").Write(path, Places()));

                FeatureLayer wells = FileFormatModel.GetFormat(".kml").Read(path).FeatureLayers[0];

                Assert.Equal(2, wells.Features.Length);
                Assert.Equal("Well 2", wells.Features[1].Attributes["TextString"]);
                Assert.Equal("8", wells.Features[1].Attributes["DEPTH"]);
            }
            finally
            {
                Settings.Default["IsWriteExtendedData"] = setting;
            }
        }
    }
}
