using System.Reflection;
using System.Runtime.Serialization;
using NetTopologySuite.Geometries;
using VeldaVia.Coord;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;
using CoordinateSystemFactory = VeldaVia.Coord.CoordinateSystemFactory;

namespace VeldaVia.Tests.IO
{
    public class ReprojectOnWriteTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        // CGCS2000 to its Gauss-Kruger 3-degree zone on 117°E without the zone number, set behind the
        // licence check as the Coord tests do: 117°E 30°N lies at 500 000 m, 3 320 113.398 m.
        private static CoordTrans ToGaussKruger()
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.CGCS2000Proj, 3, 117.0, false);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, false);
            return coordTrans;
        }

        [Fact]
        public void ExportFile_ReprojectsPolygonsWithTheirHoles()
        {
            Polygon parcel = Factory.CreatePolygon(
                Factory.CreateLinearRing(new[] { new Coordinate(117.0, 30.0), new Coordinate(117.2, 30.0), new Coordinate(117.2, 30.2), new Coordinate(117.0, 30.0) }),
                new[] { Factory.CreateLinearRing(new[] { new Coordinate(117.1, 30.02), new Coordinate(117.15, 30.02), new Coordinate(117.15, 30.07), new Coordinate(117.1, 30.02) }) });
            var layers = new FeatureLayerCollection();
            layers.FeatureLayers.Add(NewLayer("parcels", NewFeature(parcel, "NAME", "A")));
            string path = PathOf("out/parcels.json");

            Assert.True(layers.ExportFile(path, null, ToGaussKruger()));

            var read = FileFormatModel.GetFormat(".json").Read(path).FeatureLayers[0].Features[0];
            var projected = (Polygon)read.Geometry;
            Assert.Equal(500000.0, projected.Shell.Coordinates[0].X, 3);
            Assert.Equal(3320113.398, projected.Shell.Coordinates[0].Y, 3);
            Assert.InRange(projected.Shell.Coordinates[1].X, 519000, 520000);
            Assert.Equal(1, projected.NumInteriorRings);
            Assert.InRange(projected.Holes[0].Coordinates[0].X, 509000, 510000);
            Assert.Equal("A", read.Attributes["NAME"]);
        }
    }
}
