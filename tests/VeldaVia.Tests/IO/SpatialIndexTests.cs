using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Geometries;
using VeldaVia.IO;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class SpatialIndexTests
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        private static FeatureModel Model(string layerName, Geometry geometry)
        {
            return new FeatureModel { LayerName = layerName, Geom = geometry };
        }

        private static Point PointAt(double x, double y)
        {
            return Factory.CreatePoint(new Coordinate(x, y));
        }

        // The index grid spans the features' extent (0..100 here); neighbours share a deepest-level cell
        // with the feature's envelope.
        [Fact]
        public void Neighbours_AreTheFeaturesInTheSameCells()
        {
            FeatureModel road = Model("roads", Factory.CreateLineString(new[] { new Coordinate(45, 45), new Coordinate(55, 55) }));
            FeatureModel onRoad = Model("wells", PointAt(50, 50));
            FeatureModel farAway = Model("wells", PointAt(90, 10));
            var index = new SpatialIndex(new List<FeatureModel> { Model("frame", PointAt(0, 0)), Model("frame", PointAt(100, 100)), road, onRoad, farAway });

            Assert.Equal(new[] { onRoad }, road.Query("wells"));
            Assert.Equal(new[] { road }, onRoad.GetFeatureModels());
            Assert.Empty(farAway.Query("roads"));
            Assert.Contains(onRoad, index.Query(road));
            Assert.DoesNotContain(farAway, index.Query(road));
            Assert.Equal(new[] { onRoad, farAway }, index.Query("wells"));
        }

        // A 2 x 2 grid of one level: all features in one quarter of the extent are neighbours.
        [Fact]
        public void GridAndDepth_SetTheCells()
        {
            FeatureModel a = Model("wells", PointAt(10, 10));
            FeatureModel b = Model("wells", PointAt(40, 40));
            FeatureModel c = Model("wells", PointAt(90, 90));
            new SpatialIndex(new List<FeatureModel> { Model("frame", PointAt(0, 0)), a, b, c }, 2, 2, 1);

            Assert.Equal(new[] { b }, a.Query("wells"));
            Assert.Empty(c.Query("wells"));
        }
    }
}
