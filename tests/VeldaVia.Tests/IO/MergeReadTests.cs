using System.IO;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class MergeReadTests : IoTestFiles
    {
        private readonly string[] paths;
        private readonly FileFormatModel geoJson = FileFormatModel.GetFormat(".json");

        public MergeReadTests()
        {
            var factory = new GeometryFactory();
            var line = factory.CreateLineString(new[] { new Coordinate(0, 0), new Coordinate(1, 1) });
            paths = new[] { PathOf("a/roads.json"), PathOf("b/ROADS.json"), PathOf("b/rivers.json") };
            Assert.True(geoJson.Write(paths[0], NewLayer("roads", NewFeature(line, "ID", 1L), NewFeature(line, "ID", 2L))));
            Assert.True(geoJson.Write(paths[1], NewLayer("ROADS", NewFeature(line, "ID", 3L))));
            Assert.True(geoJson.Write(paths[2], NewLayer("rivers", NewFeature(line, "ID", 4L))));
        }

        [Fact]
        public void Merge_FoldsLayersOfTheSameNameIntoTheFirst()
        {
            FeatureLayerCollection merged = geoJson.Merge(paths);

            Assert.Equal(new[] { "roads", "rivers" }, LayerNames(merged));
            Assert.Equal(3, merged.FeatureLayers[0].Features.Length);
            Assert.Equal(new[] { true, true, true }, geoJson.ReadSuccesses);
        }

        [Fact]
        public void Read_KeepsSameNamedLayersApartByNumber_AndGoesOnPastAMissingFile()
        {
            FeatureLayerCollection read = geoJson.Read(paths[0], PathOf("missing.json"), paths[1], paths[2]);

            Assert.Equal(new[] { "roads", "ROADS#1", "rivers" }, LayerNames(read));
            Assert.Equal("ROADS", read.FeatureLayers[1].SourceLayerName);
            Assert.Equal(new[] { true, false, true, true }, geoJson.ReadSuccesses);
            Assert.Contains(geoJson.ReadLogs, l => l.Level == LogLevel.Error);
        }
    }
}
