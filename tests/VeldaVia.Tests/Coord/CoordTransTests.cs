using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using VeldaVia.Coord;
using Xunit;

namespace VeldaVia.Tests.Coord
{
    public class CoordTransTests
    {
        // Every CoordTrans constructor starts with the licence check, which refuses here. Like the
        // constructor with the most arguments, this sets what comes after the check.
        private static CoordTrans Behind(CoordinateSystemName from, double? fromZoneWide, double? fromMeridian,
            CoordinateSystemName to, double? toZoneWide, double? toMeridian, bool isFromContianProjNO = true, bool isToContianProjNO = true)
        {
            var coordTrans = (CoordTrans)FormatterServices.GetUninitializedObject(typeof(CoordTrans));
            coordTrans.FromCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(from, fromZoneWide, fromMeridian, isFromContianProjNO);
            coordTrans.ToCoordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(to, toZoneWide, toMeridian, isToContianProjNO);
            typeof(CoordTrans).GetProperty("IsToContianProjNO", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(coordTrans, isToContianProjNO);
            return coordTrans;
        }

        private static double[] Trans(CoordTrans coordTrans, double x, double y, double z = 0)
        {
            coordTrans.TransCoord(x, y, z, out double x2, out double y2, out double z2);
            return new[] { x2, y2, z2 };
        }

        private static void Near(double expected, double actual, double tolerance)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        [Fact]
        public void Constructor_RefusesOutsideTheLicensedHost()
        {
            Assert.Throws<Exception>(() => new CoordTrans(CoordinateSystemName.WGS84, CoordinateSystemName.WGS84));
        }

        // On the central meridian the easting is the 500 km false easting and the northing is the
        // meridian arc of the CGCS2000 ellipsoid: 3 320 113.398 m at 30°N.
        [Theory]
        [InlineData(null, true, 39500000.0)]
        [InlineData(117.0, false, 500000.0)]
        [InlineData(117.0, true, 39500000.0)]
        public void Cgcs2000_ToGaussThreeDegreeZoneAndBack(double? meridian, bool isContianProjNO, double eastingOnMeridian)
        {
            var forward = Behind(CoordinateSystemName.CGCS2000, null, null, CoordinateSystemName.CGCS2000Proj, 3, meridian, true, isContianProjNO);
            var back = Behind(CoordinateSystemName.CGCS2000Proj, 3, meridian, CoordinateSystemName.CGCS2000, null, null, isContianProjNO, true);

            var onMeridian = Trans(forward, 117.0, 30.0);
            Near(eastingOnMeridian, onMeridian[0], 0.001);
            Near(3320113.398, onMeridian[1], 0.001);

            var projected = Trans(forward, 118.4, 30.5);
            var geographic = Trans(back, projected[0], projected[1]);
            Near(118.4, geographic[0], 1e-8);
            Near(30.5, geographic[1], 1e-8);
        }

        // 118.5°E lies halfway between the meridians 117° and 120°, so changing zones mirrors the
        // easting about 500 km and keeps the northing and the height.
        [Fact]
        public void ProjectedZoneChange_MirrorsAPointOnTheZoneBoundary()
        {
            var zone39 = Trans(Behind(CoordinateSystemName.CGCS2000, null, null, CoordinateSystemName.CGCS2000Proj, 3, 117.0, true, false), 118.5, 30.0);
            var zone40 = Trans(Behind(CoordinateSystemName.CGCS2000Proj, 3, 117.0, CoordinateSystemName.CGCS2000Proj, 3, 120.0, false, false), zone39[0], zone39[1], 5.0);

            Near(1000000.0 - zone39[0], zone40[0], 0.001);
            Near(zone39[1], zone40[1], 0.001);
            Assert.Equal(5.0, zone40[2]);
        }

        // X2 = DX + (1 + K)X1 + RZ*Y1, Y2 = DY + (1 + K)Y1 - RZ*X1, Z2 = DZ + (1 + K)Z1 when RX = RY = 0:
        // 10 + 500001 + 33 = 500044, -20 + 3300006.6 - 5 = 3299981.6, 5.
        [Fact]
        public void SevenParameters_ChangeTheDatum()
        {
            var coordTrans = Behind(CoordinateSystemName.Beijing54Proj, 3, 117.0, CoordinateSystemName.CGCS2000Proj, 3, 117.0, false, false);
            coordTrans.CoordTransParam = new SevenParameter { Dx = 10, Dy = -20, Dz = 5, Rx = 0, Ry = 0, Rz = 1e-5, K = 2e-6 };

            var result = Trans(coordTrans, 500000.0, 3300000.0);
            Near(500044.0, result[0], 1e-6);
            Near(3299981.6, result[1], 1e-6);
            Near(5.0, result[2], 1e-6);
        }

        // Common points made by the transform above give back its result for another point, by least squares.
        [Theory]
        [InlineData(CoordTransParamType.SevenParameter)]
        [InlineData(CoordTransParamType.FourParameter)]
        public void CommonPoints_FitTheParametersThatMadeThem(CoordTransParamType coordTransParamType)
        {
            var samePoints = new Dictionary<Point, Point>();
            foreach (var p in new[] { new[] { 480000.0, 3280000.0 }, new[] { 520000.0, 3285000.0 }, new[] { 515000.0, 3320000.0 }, new[] { 485000.0, 3315000.0 } })
                samePoints.Add(new Point(p[0], p[1], 0), new Point(10 + (1 + 2e-6) * p[0] + 1e-5 * p[1], -20 + (1 + 2e-6) * p[1] - 1e-5 * p[0], 0));
            var coordTrans = Behind(CoordinateSystemName.Beijing54Proj, 3, 117.0, CoordinateSystemName.CGCS2000Proj, 3, 117.0, false, false);
            coordTrans.SamePoints = samePoints;
            coordTrans.CoordTransParamType = coordTransParamType;

            var result = Trans(coordTrans, 500000.0, 3300000.0);
            Near(500044.0, result[0], 0.001);
            Near(3299981.6, result[1], 0.001);
        }

        // Published control point: WGS84 (116.404, 39.915) is GCJ-02 (116.41024449916938, 39.91640428150164)
        // and BD-09 (116.41662724378733, 39.922699552216216); CGCS2000 gives the same. The usual BD-09 inverse
        // is good to about 0.1 m. Heights pass through.
        [Fact]
        public void Wgs84_ToGcj02_ToBd09_AndBack()
        {
            var gcj02 = Trans(Behind(CoordinateSystemName.WGS84, null, null, CoordinateSystemName.GCJ02, null, null), 116.404, 39.915);
            Near(116.41024449916938, gcj02[0], 1e-12);
            Near(39.91640428150164, gcj02[1], 1e-12);
            Assert.Equal(gcj02, Trans(Behind(CoordinateSystemName.CGCS2000, null, null, CoordinateSystemName.GCJ02, null, null), 116.404, 39.915));
            Near(116.41662724378733, Trans(Behind(CoordinateSystemName.CGCS2000, null, null, CoordinateSystemName.BD09, null, null), 116.404, 39.915)[0], 1e-12);

            var bd09 = Trans(Behind(CoordinateSystemName.GCJ02, null, null, CoordinateSystemName.BD09, null, null), gcj02[0], gcj02[1]);
            Near(116.41662724378733, bd09[0], 1e-12);
            Near(39.922699552216216, bd09[1], 1e-12);

            var gcj02Back = Trans(Behind(CoordinateSystemName.BD09, null, null, CoordinateSystemName.GCJ02, null, null), bd09[0], bd09[1]);
            var wgs84 = Trans(Behind(CoordinateSystemName.GCJ02, null, null, CoordinateSystemName.WGS84, null, null), gcj02Back[0], gcj02Back[1], 5.0);
            Near(116.404, wgs84[0], 2e-6);
            Near(39.915, wgs84[1], 2e-6);
            Assert.Equal(5.0, wgs84[2]);
            Assert.Equal(5.0, Trans(Behind(CoordinateSystemName.BD09, null, null, CoordinateSystemName.CGCS2000, null, null), bd09[0], bd09[1], 5.0)[2]);
        }

        // x = R * lon and y = R * ln(tan(45° + lat / 2)) with R = 6378137 m.
        [Fact]
        public void WebMercator_FromWgs84AndBack()
        {
            var mercator = Trans(Behind(CoordinateSystemName.WGS84, null, null, CoordinateSystemName.Mercator, null, null), 120.0, 30.0);
            Near(13358338.895, mercator[0], 0.001);
            Near(3503549.843, mercator[1], 0.001);

            var wgs84 = Trans(Behind(CoordinateSystemName.Mercator, null, null, CoordinateSystemName.WGS84, null, null), mercator[0], mercator[1]);
            Near(120.0, wgs84[0], 1e-9);
            Near(30.0, wgs84[1], 1e-9);
        }

        // With a zero seven-parameter set, CGCS2000 (117°E, 30°N) on the Beijing 1954 meridian 117° has the
        // northing of the Krasovsky meridian arc, 3 320 172.407 m (3 320 113.398 m on CGCS2000).
        [Fact]
        public void Cgcs2000_ToBeijing54Gauss_ProjectsOnTheKrasovskyEllipsoid()
        {
            var coordTrans = Behind(CoordinateSystemName.CGCS2000, null, null, CoordinateSystemName.Beijing54Proj, 3, 117.0, true, false);
            coordTrans.CoordTransParam = new SevenParameter { Dx = 0, Dy = 0, Dz = 0, Rx = 0, Ry = 0, Rz = 0, K = 0 };

            var projected = Trans(coordTrans, 117.0, 30.0);
            Near(500000.0, projected[0], 0.001);
            Near(3320172.407, projected[1], 0.001);
        }

        // Web Mercator to Web Mercator on GCJ-02 needs no control points: (116.404, 39.915) comes out as
        // its GCJ-02 point (116.41024449916938, 39.91640428150164), both as R * lon, R * ln(tan(45° + lat / 2)).
        [Fact]
        public void Mercator_ToGcj02Mercator_WithoutControlPoints()
        {
            var gcj02 = CoordTrans.CreateMercatorCoordinateSystem(CoordinateSystemName.WGS84)
                .TransCoord(CoordTrans.CreateMercatorCoordinateSystem(CoordinateSystemName.GCJ02), new Point(12958034.006, 4853597.988));
            Near(12958729.141, gcj02.X, 0.01);
            Near(4853801.803, gcj02.Y, 0.01);
        }

        // Baidu's band for 30°-45° gives x = 0.00220636496208 + 111320.7020209128 * lon.
        [Fact]
        public void BaiduMercator_ToBd09()
        {
            var mc = new MCObject(116.404, 39.915, false);
            Near(12958175.0002, mc.MCx, 0.0001);

            var bd09 = Trans(Behind(CoordinateSystemName.MercatorBD09, null, null, CoordinateSystemName.BD09, null, null), mc.MCx, mc.MCy);
            Near(116.404, bd09[0], 1e-6);
            Near(39.915, bd09[1], 1e-6);
        }
    }
}
