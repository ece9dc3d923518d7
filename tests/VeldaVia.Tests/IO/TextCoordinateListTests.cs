using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class TextCoordinateListTests : IoTestFiles
    {
        // The setting's default gives points: numbered lines keep their number, others take the line number.
        [Fact]
        public void DecimalAndDegreeLines_BecomePoints_AndWriteBackAsCsv()
        {
            string path = PathOf("survey.txt", "P1,116.5,39.25,43.5\nP2,116°30'36\",39°15'18\",44\n120.5，30.25\n");

            FeatureLayerCollection read = FileFormatModel.GetFormat(".txt").Read(path);

            FeatureLayer points = Assert.Single(read.FeatureLayers);
            Assert.Equal("survey", points.LayerName);
            Assert.Equal(new[] { "P1", "P2", "3" }, points.Features.Select(f => (string)f.Attributes["NO"]));
            Assert.Equal(new[] { 116.5, 39.25, 43.5 }, XYZ(points.Features[0].Geometry.Coordinate));
            Assert.Equal(116.51, points.Features[1].Geometry.Coordinate.X, 9);
            Assert.Equal(39.255, points.Features[1].Geometry.Coordinate.Y, 9);
            Assert.Equal(new[] { 120.5, 30.25, 0 }, XYZ(points.Features[2].Geometry.Coordinate));

            string csv = PathOf("out/survey.csv");
            FileFormatModel csvFormat = FileFormatModel.GetFormat(".csv");
            Assert.True(csvFormat.Write(csv, read));
            FeatureLayer again = Assert.Single(csvFormat.Read(csv).FeatureLayers);
            Assert.Equal(new[] { "P1", "P2", "3" }, again.Features.Select(f => (string)f.Attributes["NO"]));
            Assert.Equal(XYZ(points.Features[1].Geometry.Coordinate), XYZ(again.Features[1].Geometry.Coordinate));
        }

        // Under a comma-decimal culture the coordinates are still written with a point, so the columns stay apart.
        [Fact]
        public void CsvWrittenUnderACommaDecimalCulture_ReadsBackTheSameCoordinates()
        {
            string csv = PathOf("out/wells.csv");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(FileFormatModel.GetFormat(".csv").Write(csv, NewLayer("wells", NewFeature(new GeometryFactory().CreatePoint(new CoordinateZ(116.5, 39.25, 43.5))))));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new[] { 116.5, 39.25, 43.5 }, XYZ(FileFormatModel.GetFormat(".csv").Read(csv).FeatureLayers[0].Features[0].Geometry.Coordinate));
        }

        [Theory]
        [InlineData("line", "LINESTRING Z(0 0 0, 10 0 0, 10 10 0)")]
        [InlineData("polygon", "POLYGON Z((0 0 0, 10 0 0, 10 10 0, 0 0 0))")]
        public void CoordinateListSetting_GivesOneLineOrPolygon_AndWritesItBack(string convertType, string wkt)
        {
            ConvertCoordListTo(convertType);
            string path = PathOf("track.txt", "0 0\n10 0\n10 10\n");
            FileFormatModel txt = FileFormatModel.GetFormat(".txt");

            FeatureLayerCollection read = txt.Read(path);
            Assert.Equal(wkt, Assert.Single(Assert.Single(read.FeatureLayers).Features).Geometry.AsText());

            string written = PathOf("out/track.txt");
            Assert.True(txt.Write(written, read));
            Assert.Equal(wkt, txt.Read(written).FeatureLayers[0].Features[0].Geometry.AsText());
        }

        // Writing through a coordinate transformation: WGS84 to Web Mercator keeps each point's number.
        [Fact]
        public void WriteWithCoordTrans_TransformsAndKeepsPointNumbers()
        {
            string path = PathOf("wells.txt", "W7,120,30,5\n");
            FileFormatModel txt = FileFormatModel.GetFormat(".txt");
            FeatureLayerCollection read = txt.Read(path);

            string written = PathOf("out/wells.txt");
            Assert.True(txt.Write(written, read, BehindGuard(CoordinateSystemName.WGS84, CoordinateSystemName.Mercator)));

            Feature point = (Feature)Assert.Single(txt.Read(written).FeatureLayers[0].Features);
            Assert.Equal("W7", point.Attributes["NO"]);
            Assert.Equal(13358338.895, point.Geometry.Coordinate.X, 2);
            Assert.Equal(3503549.843, point.Geometry.Coordinate.Y, 2);
        }

        // Every CoordTrans constructor starts with the licence check, which refuses here; this sets what
        // the constructor sets after the check, as the Coord tests do.
        private static CoordTrans BehindGuard(CoordinateSystemName from, CoordinateSystemName to)
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(from, null, null, true);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(to, null, null, true);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, true);
            return coordTrans;
        }
    }
}
