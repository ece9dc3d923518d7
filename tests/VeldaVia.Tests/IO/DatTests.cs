using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class DatTests : IoTestFiles
    {
        // CASS lines: number, code, x, y, z; an empty number takes the line number.
        [Fact]
        public void DatPoints_ReadAndWriteBack()
        {
            string path = PathOf("control.dat", "A1,,3456.25,1234.5,10.5\n\"A2\",JD,3460,1240,11\n,,39°30'00\",1250,12\nbad line\n");
            FileFormatModel dat = FileFormatModel.GetFormat(".dat");

            FeatureLayerCollection read = dat.Read(path);

            FeatureLayer points = Assert.Single(read.FeatureLayers);
            Assert.Equal(new[] { "A1", "A2", "3" }, points.Features.Select(f => (string)f.Attributes["No"]));
            Assert.Equal(new[] { 3456.25, 1234.5, 10.5 }, XYZ(points.Features[0].Geometry.Coordinate));
            Assert.Equal(39.5, points.Features[2].Geometry.Coordinate.X, 9);
            Assert.Single(dat.ReadLogs, l => l.Level == LogLevel.Warning);

            string written = PathOf("out/control.dat");
            // On writing, the numbers read, the generated 3 included, are kept rather than
            // renumbered.
            Assert.True(dat.Write(written, read));
            FeatureLayer again = Assert.Single(dat.Read(written).FeatureLayers);
            Assert.Equal(new[] { "A1", "A2", "3" }, again.Features.Select(f => (string)f.Attributes["No"]));
            Assert.Equal(XYZ(points.Features[1].Geometry.Coordinate), XYZ(again.Features[1].Geometry.Coordinate));
        }

        // Space-separated lines may align their fields with several spaces.
        [Fact]
        public void SpaceAlignedLine_IsReadAsAPoint()
        {
            string path = PathOf("aligned.dat", "P1  JD   3456.25  1234.5  10.5\n");

            FeatureLayer points = Assert.Single(FileFormatModel.GetFormat(".dat").Read(path).FeatureLayers);

            Assert.Equal("P1", points.Features.Single().Attributes["No"]);
            Assert.Equal(new[] { 3456.25, 1234.5, 10.5 }, XYZ(points.Features[0].Geometry.Coordinate));
        }

        // Geometries read from 2D formats have no Z; the DAT writer writes 0 for it.
        [Fact]
        public void TwoDimensionalPolygon_WritesAsNumberedVertexes()
        {
            var square = new GeometryFactory().CreatePolygon(new[] { new Coordinate(0, 0), new Coordinate(5, 0), new Coordinate(5, 5), new Coordinate(0, 0) });
            string written = PathOf("square.dat");
            FileFormatModel dat = FileFormatModel.GetFormat(".dat");

            Assert.True(dat.Write(written, NewLayer("square", NewFeature(square))));

            Assert.Equal(new[] { "1,,0,0,0", "2,,5,0,0", "3,,5,5,0", "4,,0,0,0" }, System.IO.File.ReadAllLines(written));
            ConvertCoordListTo("polygon");
            // Read back as a polygon, the vertexes carry the Z of 0 that the writer put there.
            Assert.Equal("POLYGON Z((0 0 0, 5 0 0, 5 5 0, 0 0 0))", dat.Read(written).FeatureLayers[0].Features[0].Geometry.AsText());
        }
    }
}
