/*
 * Defines a plane projected coordinate system, either Gauss or the Mercator subtype, built on a
 * geographic system, a zone width and an optional central meridian. It converts points to
 * geographic, Mercator, MercatorBD09 or other projected systems. TransCoord chooses a path by
 * target type. A geographic target on a compatible ellipsoid gets a direct inverse projection.
 * Other targets need the datum transform that CalTransParam solves lazily from same-name point
 * pairs and caches in _coordTrans. TransGeographicCoord and GaussPrjInvCalculate turn plane
 * coordinates back into geographic ones, ProjectionChangingZone moves points between zones, and
 * GaussKrugerInfo builds a ProjNet spatial reference from a WKT template and the zone settings.
 */
using VeldaVia.Coord.Ellipsoid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaVia.Coord
{
    internal class ProjectedCoordinateSystem : CoordinateSystem
    {
        /// <summary>
        /// GeographicCoordinate stays null here, so set it before TransCoord, EllipsoidEqual or
        /// ProjectionChangingZone, since each dereferences its ellipsoid.
        /// </summary>
        public ProjectedCoordinateSystem() { }

        public ProjectedCoordinateSystem(CoordTransParamBase Param)
        {
            SetCoordTransParam(Param);
        }

        public ProjectedCoordinateSystem(Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType)
        {
            // The pairs are only stored; CalTransParam validates and solves them when TransCoord
            // first needs a datum transform.
            _samePoints = SamePoints;
            _coordTransParamType = CoordTransParamType;
        }

        /// <summary>地理坐标系</summary>
        public GeographicCoordinateSystem GeographicCoordinate { get; set; }

        /// <summary>投影参数</summary>
        public List<ProjectionParameter> ProjectionParameters { get; set; }

        /// <summary>带宽度(度数)</summary>
        public double ZoneWide { get; set; }

        /// <summary>中央子午线</summary>
        public double? Meridian { get; set; }

        /// <summary>包含经度度数省略符，自动判断中央子午线</summary>
        public bool IsContianProjNO { get; set; }

        /// <summary>
        /// 由高斯-克吕格投影的WKT模板生成空间参考，模板参数依次为名称、带号（不含带号时为空）、中央子午线、投影名；
        /// 带号与名称的取法同CGCS2000Proj.Info，无中央子午线时为null
        /// </summary>
        protected ProjNet.CoordinateSystems.IInfo GaussKrugerInfo(string wktTemplate)
        {
            // Example: ZoneWide 3 and Meridian 117 without IsContianProjNO give the name
            // GK_3Degree_117 and an empty zone number. With IsContianProjNO set, the name ends in
            // the zone number returned by GaussProject.GetProjNO.
            if (!Meridian.HasValue) return null;
            string projNO = string.Empty;
            string projType = "GK_" + ZoneWide.ToString() + "Degree_";
            if (IsContianProjNO)
            {
                // For 6-degree zones the meridian plus 3 goes to GetProjNO, for any other width
                // the meridian itself; e.g. ZoneWide 6 with Meridian 117 looks up 120.
                projNO = GaussProject.GetProjNO(ZoneWide, ZoneWide == 6.0 ? Meridian.Value + 3.0 : Meridian.Value).ToString();
                projType += projNO;
            }
            else
                projType += Meridian.ToString();
            // ProjNet's WKT reader parses the filled template, so the template must yield valid
            // WKT once the four values are inserted.
            return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(string.Format(wktTemplate, projType, projNO, Meridian.Value, "Gauss_Kruger"));
        }

        public override CoordinateSystemType CoordinateSystemType
        {
            get { return CoordinateSystemType.Projected; }
        }

        /// <summary>指定坐标系名称枚举值</summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            get { return CoordinateSystemName.None; }
        }

        /// <summary>坐标转换</summary>
        /// <param name="TargetCS">输入/目标坐标系</param>
        /// <param name="Point">坐标点</param>
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            Point point;

            if (TargetCS is GeographicCoordinateSystem)
            {
                // A compatible ellipsoid pair needs no datum transform. A Mercator source is
                // inverted to longitude/latitude; any other source is Gauss-inverted with its own
                // zone width and meridian. This early return skips TransCoordFinished and does not
                // set CoordinateSystem.
                var targetGeographicCoordinateSystem = TargetCS as GeographicCoordinateSystem;
                // 1、椭球体相等 //              2、两个椭球体一个是WGS84另一个是CGCS2000           //
                if (GeographicCoordinate.Ellipsoid.IsEqual(targetGeographicCoordinateSystem.Ellipsoid) ||
                    (GeographicCoordinate.Ellipsoid is Coord.Ellipsoid.WGS84 && targetGeographicCoordinateSystem.Ellipsoid is Coord.Ellipsoid.CGCS2000) ||
                    (GeographicCoordinate.Ellipsoid is Coord.Ellipsoid.CGCS2000 && targetGeographicCoordinateSystem.Ellipsoid is Coord.Ellipsoid.WGS84))
                {
                    return this is Mercator ? TransGeographicCoord(Point) : GaussPrjInvCalculate(Point);
                }
            }

            // The transform is solved once and cached. Mercator-to-Mercator and
            // Mercator-to-MercatorBD09 conversions skip it because they use only Mercator formulas
            // and PositionUtil offsets. A Gauss source still needs it even for Mercator targets,
            // since TransGeographicCoord applies _coordTrans before the inverse projection.
            if (_coordTrans == null && !(this is Mercator && (TargetCS is Mercator || TargetCS is MercatorBD09)))
            {
                CalTransParam(TargetCS);
            }

            // A NaN Z becomes 0 in the input point; the Mercator branches below copy this Z onto
            // their results.
            if (double.IsNaN(Point.Z))
                Point.Z = 0;

            if (TargetCS is Mercator)
            {
                // The point goes through longitude/latitude: TransGeographicCoord inverts this
                // system, the result is shifted into the target's BD09 or GCJ02 datum if it has
                // one, and lonlat2mercator projects it.
                point = TransGeographicCoord(Point);
                if ((TargetCS as Mercator).GeographicCoordinate is BD09)
                    point = PositionUtil.Gps84_To_bd09(point.X, point.Y);
                else if ((TargetCS as Mercator).GeographicCoordinate is GCJ02)
                    point = PositionUtil.gps84_To_Gcj02(point.X, point.Y);

                MercatorTransfer.lonlat2mercator(point.X, point.Y, out var m_x, out var m_y);
                point = new Point(m_x, m_y);
                // Z is restored from the input because lonlat2mercator yields only X and Y.
                point.Z = Point.Z;
            }
            else if (TargetCS is MercatorBD09)
            {
                // The longitude/latitude are converted to BD09 and then passed to MCObject, whose
                // MCx and MCy become the result.
                point = TransGeographicCoord(Point);
                point = PositionUtil.Gps84_To_bd09(point.X, point.Y);
                var bd0911MC = new MCObject(point.X, point.Y, false);
                point = new Point(bd0911MC.MCx, bd0911MC.MCy);
                point.Z = Point.Z;
            }
            else if (TargetCS is ProjectedCoordinateSystem)
            {
                var targetProjectedCoordinateSystem = TargetCS as ProjectedCoordinateSystem;
                // The datum transform works directly on plane coordinates, then the point is
                // re-zoned if the width or meridian differs. For example, 3°/117 to 3°/120
                // re-zones, while a null meridian on both sides compares equal and does not.
                _coordTrans.TransCoord(Point.X, Point.Y, Point.Z, out var x, out var y, out var z);
                point = new Point(x, y, z);

                // 变换带宽度，变换中央子午线
                if (ZoneWide != targetProjectedCoordinateSystem.ZoneWide || Meridian != targetProjectedCoordinateSystem.Meridian)
                    point = ProjectionChangingZone(point, targetProjectedCoordinateSystem.ZoneWide, targetProjectedCoordinateSystem.Meridian);
            }
            else if (TargetCS is GeographicCoordinateSystem)
            {
                // This is a geographic target on an incompatible ellipsoid; for a Gauss source,
                // _coordTrans runs on plane coordinates before the inverse projection.
                point = TransGeographicCoord(Point);
            }
            else
            {
                throw new NotImplementedException();
            }

            TargetCS.TransCoordFinished(point);

            // This replaces the clone that ProjectionChangingZone attached, so the returned point
            // carries TargetCS even after re-zoning.
            point.CoordinateSystem = TargetCS;
            return point;
        }

        /// <summary>
        /// Validation and flattening match the geographic class: a type must be set, pairs must be
        /// present and number at least 3, and each row holds source X, Y, Z then target X, Y, Z,
        /// e.g. 3 pairs give a 3×6 array.
        /// </summary>
        private void CalTransParam(ICoordinateSystem TargetCS)
        {
            if (_coordTransParamType == CoordTransParamType.None)
            {
                throw new CoordTransException("请指定坐标转换参数！");
            }
            if (_samePoints == null)
            {
                throw new NullReferenceException("该坐标系下未设定同名点！");
            }
            if (_samePoints.Count < 3)
            {
                throw new CoordTransException("同名点少于3个点！");
            }

            // 同名点
            var samePoints = new double[_samePoints.Count, 6];
            {
                int i = 0;
                foreach (var samePoint in _samePoints)
                {
                    samePoints[i, 0] = samePoint.Key.X;
                    samePoints[i, 1] = samePoint.Key.Y;
                    samePoints[i, 2] = samePoint.Key.Z;
                    samePoints[i, 3] = samePoint.Value.X;
                    samePoints[i, 4] = samePoint.Value.Y;
                    samePoints[i, 5] = samePoint.Value.Z;
                    i++;
                }
            }

            // 坐标转换参数
            if (_coordTransParamType == CoordTransParamType.FourParameter)
                _coordTransParam = new FourParameter();
            else if (_coordTransParamType == CoordTransParamType.SevenParameter)
                _coordTransParam = new SevenParameter();

            _coordTrans = _coordTransParam.CreateCoordTrans();
            _coordTrans.CalculateTransParam(samePoints, _samePoints.Count);
        }

        /// <summary>投影坐标转地理坐标</summary>
        /// <param name="Point">坐标点</param>
        private Point TransGeographicCoord(Point Point)
        {
            // The inverse Mercator gives longitude/latitude in this system's datum. BD09 and GCJ02
            // values are then converted to GPS84 with PositionUtil, and any other datum keeps them
            // as computed.
            if (this is Mercator)
            {
                var point = new Point();
                MercatorTransfer.mercator2lonlat(Point.X, Point.Y, out var g_x, out var g_y);
                if (GeographicCoordinate is BD09)
                    point = PositionUtil.bd09_To_Gps84(g_x, g_y);
                else if (GeographicCoordinate is GCJ02)
                    point = PositionUtil.gcj_To_Gps84(g_x, g_y);
                else
                    point = new Point(g_x, g_y);

                // A NaN input Z is not copied, so the new Point keeps its own Z.
                if (!double.IsNaN(Point.Z)) point.Z = Point.Z;
                return point;
            }
            else
            {
                // For a Gauss source, the datum transform is applied in plane coordinates first,
                // then the inverse projection uses this system's zone width and meridian.
                // _coordTrans must already be solved.
                _coordTrans.TransCoord(Point.X, Point.Y, Point.Z, out var x, out var y, out var z);
                return GaussPrjInvCalculate(new Point(x, y, z));
            }
        }

        /// <summary>高斯投影反算</summary>
        private Point GaussPrjInvCalculate(Point Point)
        {
            // With no central meridian, the integer part of X must be exactly 8 characters long.
            // For example, 39600000 passes, while 600000 is rejected with CoordTransException. Y
            // is not checked.
            if (!Meridian.HasValue)
            {
                var x = (int)Point.X;
                var y = (int)Point.Y;
                if (x.ToString().Length != 8)
                    throw new CoordTransException("经度为投影面第一带需输入8位数的度数，如39600000");
            }

            (GeographicCoordinate.Ellipsoid as GaussProject).GaussPrjInvCalculate(Point.X, Point.Y, out var gauss_x, out var gauss_y, ZoneWide, Meridian);
            // Only X and Y are changed by the inverse projection; Z passes through.
            return new Point(gauss_x, gauss_y, Point.Z);
        }

        /// <summary>处理同名点</summary>
        /// <param name="SamePoints">同名点</param>
        public override void DealSamePoints(Dictionary<Point, Point> SamePoints)
        {
        }

        /// <summary>坐标转换完成</summary>
        /// <param name="Point">坐标点</param>
        public override void TransCoordFinished(Point Point)
        {
        }

        /// <summary>投影带变换</summary>
        /// <param name="Point">坐标点</param>
        /// <param name="TargetZoneWide">目标投影带宽度</param>
        /// <param name="TargetMeridian">目标投影带中央子午线，如果不传值则自动判定</param>
        public virtual Point ProjectionChangingZone(Point Point, double TargetZoneWide, double? TargetMeridian = null)
        {
            (GeographicCoordinate.Ellipsoid as GaussProject).GaussPrjInvCalculate(Point.X, Point.Y, out var Lat, out var Lon, ZoneWide, Meridian);
            (GeographicCoordinate.Ellipsoid as GaussProject).GaussPrjCalculate(Lat, Lon, out var Gauss_X, out var Gauss_Y, TargetZoneWide, TargetMeridian);
            // Inverse-projects with this zone, then forward-projects into the target zone on the
            // same ellipsoid, keeping Z; a null TargetMeridian is passed on unchanged.
            var point = new Point(Gauss_X, Gauss_Y, Point.Z);

            // The shallow clone shares GeographicCoordinate and cached transform state with this
            // instance. ZoneWide and Meridian are updated to the target zone.
            var projectedCS = (ProjectedCoordinateSystem)MemberwiseClone();
            projectedCS.ZoneWide = TargetZoneWide;
            projectedCS.Meridian = TargetMeridian;
            // Direct callers keep the clone as the point's system; TransCoord overwrites it with
            // TargetCS.
            point.CoordinateSystem = projectedCS;
            return point;
        }

        /// <summary>是否是以米为单位的平面直角坐标系类型</summary>
        /// <param name="coordinateSystemType">坐标系类型</param>
        /// <returns>是否是以米为单位的平面直角坐标</returns>
        public static bool IsProjectedCoordinateSystem(CoordinateSystemName coordinateSystemType)
        {
            // CGCS2000Proj, Beijing54Proj, WGS84UTMZone1N and the enum value directly after it
            // return true; every other name returns false.
            switch (coordinateSystemType)
            {
                case CoordinateSystemName.CGCS2000Proj:
                    return true;
                case CoordinateSystemName.WGS84UTMZone1N:
                case CoordinateSystemName.WGS84UTMZone1N + 1:
                    return true;
                case CoordinateSystemName.Beijing54Proj:
                    return true;
                default:
                    return false;
            }
        }

        /// <param name="TargetCS">目标坐标系统</param>
        /// <returns>椭球体是否相等</returns>
        public override bool EllipsoidEqual(ICoordinateSystem TargetCS)
        {
            // Both sides are compared through their underlying geographic ellipsoids; targets that
            // are neither projected nor geographic count as unequal.
            if (TargetCS is ProjectedCoordinateSystem)
                return GeographicCoordinate.Ellipsoid.IsEqual((TargetCS as ProjectedCoordinateSystem).GeographicCoordinate.Ellipsoid);
            else if (TargetCS is GeographicCoordinateSystem)
                return GeographicCoordinate.Ellipsoid.IsEqual((TargetCS as GeographicCoordinateSystem).Ellipsoid);
            else
                return false;
        }

        /// <summary>获取投影坐标系，根据椭球体长半轴和扁率</summary>
        public static ICoordinateSystem GetCoordinateSystem(double SemiMajorAxis, double InverseFlattening)
        {
            // Returns null when no predefined projected system uses an ellipsoid equal to the one
            // built from these two values.
            return GetCoordinateSystem(new EllipsoidBase(SemiMajorAxis, InverseFlattening));
        }

        /// <summary>获取投影坐标系，根据椭球体</summary>
        private static ICoordinateSystem GetCoordinateSystem(EllipsoidBase Ellipsoid)
        {
            // Every enum value is tried in Enum.GetValues order and the first projected match is
            // returned, so the earliest name wins on shared ellipsoids; MercatorBD09 candidates
            // are never returned.
            var arr = System.Enum.GetValues(typeof(CoordinateSystemName));
            foreach (CoordinateSystemName item in arr)
            {
                var coordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(item, 3, null, true);
                if (coordinateSystem is MercatorBD09)
                    continue;
                if (coordinateSystem is ProjectedCoordinateSystem)
                {
                    var projectedCoordinateSystem = coordinateSystem as ProjectedCoordinateSystem;
                    // Matching uses the candidate's geographic ellipsoid; candidates without one
                    // are skipped.
                    if (projectedCoordinateSystem.GeographicCoordinate.Ellipsoid != null && projectedCoordinateSystem.GeographicCoordinate.Ellipsoid.IsEqual(Ellipsoid))
                        return projectedCoordinateSystem;
                }
            }
            return null;
        }
    }
}
