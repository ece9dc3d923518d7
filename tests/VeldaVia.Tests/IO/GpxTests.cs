using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class GpxTests : IoTestFiles
    {
        private const string Trip =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
            "<gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\">" +
            "<wpt lat=\"39.9\" lon=\"116.4\"><ele>44.5</ele><name>Camp</name></wpt>" +
            "<wpt lat=\"40.0\" lon=\"116.5\"><name>Peak</name></wpt>" +
            "<rte><name>Way up</name><rtept lat=\"39.9\" lon=\"116.4\"/><rtept lat=\"40.0\" lon=\"116.5\"/></rte>" +
            "<trk><name>Walked</name><trkseg><trkpt lat=\"39.9\" lon=\"116.4\"><ele>44.5</ele></trkpt>" +
            "<trkpt lat=\"39.95\" lon=\"116.45\"><ele>120</ele></trkpt><trkpt lat=\"40.0\" lon=\"116.5\"><ele>300</ele></trkpt></trkseg></trk>" +
            "</gpx>";

        // Written back, waypoints stay waypoints and routes and tracks become tracks (lines).
        [Fact]
        public void ReadWriteRead_KeepsWaypointsRoutesAndTracks()
        {
            FileFormatModel gpx = FileFormatModel.GetFormat(".gpx");
            FeatureLayerCollection read = gpx.Read(PathOf("trip.gpx", Trip));

            Assert.Equal(new[] { "Waypoints", "Routes", "Tracks" }, LayerNames(read));
            Assert.Equal(new[] { "Camp", "Peak" }, read.FeatureLayers[0].Features.Select(f => f.Attributes["Nome"]));
            Assert.Equal(new[] { 116.4, 39.9, 44.5 }, XYZ(read.FeatureLayers[0].Features[0].Geometry.Coordinate));
            Assert.Equal("Way up", read.FeatureLayers[1].Features[0].Attributes["Nome"]);
            LineString track = (LineString)read.FeatureLayers[2].Features[0].Geometry;
            Assert.Equal(new[] { 116.45, 39.95, 120 }, XYZ(track.GetCoordinateN(1)));

            string copy = PathOf("out/copy.gpx");
            Assert.True(gpx.Write(copy, read));
            FeatureLayerCollection again = gpx.Read(copy);

            Assert.Equal(new[] { "Waypoints", "Tracks" }, LayerNames(again));
            Assert.Equal(new[] { 116.5, 40.0 }, XYZ(again.FeatureLayers[0].Features[1].Geometry.Coordinate).Take(2));
            Assert.Equal(44.5, again.FeatureLayers[0].Features[0].Geometry.Coordinate.Z);
            Assert.Equal(2, again.FeatureLayers[1].Features.Length);
            Assert.True(again.FeatureLayers[1].Features[0].Geometry.EqualsExact(read.FeatureLayers[1].Features[0].Geometry));
            Assert.True(again.FeatureLayers[1].Features[1].Geometry.EqualsExact(track));
            Assert.Equal(300, again.FeatureLayers[1].Features[1].Geometry.Coordinates[2].Z);
        }

        // The writer names waypoints and tracks (a polygon's too) from the text field, which the reader keeps as "Nome".
        [Fact]
        public void TextField_BecomesTheGpxName()
        {
            var factory = new GeometryFactory();
            var collection = new FeatureLayerCollection("sites");
            collection.FeatureLayers.Add(NewLayer("wells", NewFeature(factory.CreatePoint(new Coordinate(116.4, 39.9)), "TextString", "一号井")));
            collection.FeatureLayers.Add(NewLayer("lots", NewFeature(factory.CreatePolygon(new[] { new Coordinate(116, 39), new Coordinate(117, 39), new Coordinate(117, 40), new Coordinate(116, 39) }), "TextString", "一号地")));
            string path = PathOf("sites.gpx");

            Assert.True(FileFormatModel.GetFormat(".gpx").Write(path, collection));

            FeatureLayerCollection read = FileFormatModel.GetFormat(".gpx").Read(path);
            Assert.Equal("一号井", read.FeatureLayers[0].Features[0].Attributes["Nome"]);
            Assert.Equal("一号地", read.FeatureLayers[1].Features[0].Attributes["Nome"]);
        }
    }
}
