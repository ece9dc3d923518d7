/*
 * Defines a geographic coordinate system and converts its points into Mercator, Gauss-projected or
 * other geographic systems. TransCoord picks a path by target type. Mercator targets get an
 * optional BD09 or GCJ02 offset and then a Mercator forward step. Projected targets on a
 * compatible ellipsoid are projected directly. Every other target goes through a four- or
 * seven-parameter datum transform, which CalTransParam solves from stored same-name point pairs on
 * first need and caches in _coordTrans. Static helpers classify system names and find a predefined
 * geographic system by its ellipsoid.
 */
using VeldaVia.Coord.Ellipsoid;
using System;
using System.Collections.Generic;

namespace VeldaVia.Coord
{
    /// <summary>
    /// Ellipsoid drives both the compatibility test in TransCoord and, cast to GaussProject, the
    /// direct projection into a compatible projected target.
    /// </summary>
    internal class GeographicCoordinateSystem : CoordinateSystem
    {
        /// <summary>
        /// Ellipsoid stays null here, so set it before converting to a projected target or calling
        /// EllipsoidEqual, since both dereference it.
        /// </summary>
        public GeographicCoordinateSystem() { }

        public GeographicCoordinateSystem(EllipsoidBase Ellipsoid)
        {
            this.Ellipsoid = Ellipsoid;
        }

        /// <param name="Ellipsoid">椭球体</param>
        /// <param name="Param">坐标转换参数</param>
        public GeographicCoordinateSystem(EllipsoidBase Ellipsoid, CoordTransParamBase Param) : this(Ellipsoid)
        {
            SetCoordTransParam(Param);
        }

        /// <param name="Ellipsoid">椭球体</param>
        /// <param name="SamePoints">同名点</param>
        /// <param name="CoordTransParamType">坐标转换参数类型</param>
        public GeographicCoordinateSystem(EllipsoidBase Ellipsoid, Dictionary<Point, Point> SamePoints, CoordTransParamType CoordTransParamType) : this(Ellipsoid)
        {
            // Only stores the pairs and the parameter type; CalTransParam validates and solves
            // them on the first TransCoord call that needs a datum transform, so bad input fails
            // there, not here.
            _samePoints = SamePoints;
            _coordTransParamType = CoordTransParamType;
        }

        public override CoordinateSystemType CoordinateSystemType
        {
            get { return CoordinateSystemType.Geographic; }
        }

        /// <summary>椭球体</summary>
        public EllipsoidBase Ellipsoid { get; set; }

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

            // Mercator is tested first and returns from inside, so a Mercator target never reaches
            // the branches below. For a BD09 or GCJ02 target datum, the input goes through the
            // matching PositionUtil conversion and the result is written back into Point before
            // the Mercator step.
            if (TargetCS is Mercator)
            {
                if ((TargetCS as Mercator).GeographicCoordinate is BD09)
                {
                    var point_bd09 = PositionUtil.Gps84_To_bd09(Point.X, Point.Y);
                    Point.X = point_bd09.X;
                    Point.Y = point_bd09.Y;
                }
                else if ((TargetCS as Mercator).GeographicCoordinate is GCJ02)
                {
                    var point_gcj02 = PositionUtil.gps84_To_Gcj02(Point.X, Point.Y);
                    Point.X = point_gcj02.X;
                    Point.Y = point_gcj02.Y;
                }

                MercatorTransfer.lonlat2mercator(Point.X, Point.Y, out var m_x, out var m_y);
                // This early return neither calls TransCoordFinished nor sets CoordinateSystem,
                // and Z is copied as given, NaN included.
                return new Point(m_x, m_y, Point.Z);
            }

            if (TargetCS is ProjectedCoordinateSystem)
            {
                // A compatible ellipsoid pair needs no datum transform: this system's own
                // ellipsoid projects the point using the target's zone width and central meridian.
                // Incompatible projected targets fall through to the parameter transform.
                var targetProjectedCoordinateSystem = TargetCS as ProjectedCoordinateSystem;
                // 1、椭球体相等 //              2、两个椭球体一个是WGS84另一个是CGCS2000           //
                if (Ellipsoid.IsEqual(targetProjectedCoordinateSystem.GeographicCoordinate.Ellipsoid) ||
                    (Ellipsoid is Coord.Ellipsoid.WGS84 && targetProjectedCoordinateSystem.GeographicCoordinate.Ellipsoid is Coord.Ellipsoid.CGCS2000) ||
                    (Ellipsoid is Coord.Ellipsoid.CGCS2000 && targetProjectedCoordinateSystem.GeographicCoordinate.Ellipsoid is Coord.Ellipsoid.WGS84))
                {
                    (Ellipsoid as GaussProject).GaussPrjCalculate(Point.X, Point.Y, out var x, out var y, targetProjectedCoordinateSystem.ZoneWide, targetProjectedCoordinateSystem.Meridian);
                    var point_xy = new Point(x, y, Point.Z);

                    TargetCS.TransCoordFinished(point_xy);

                    // CoordinateSystem is not set here, and a NaN Z survives because the
                    // NaN-to-zero step below is not reached.
                    return point_xy;
                }
            }

            // Solved once and cached; later calls reuse it whatever TargetCS they pass.
            if (_coordTrans == null)
            {
                CalTransParam(TargetCS);
            }

            // A NaN Z is written as 0 into the input point, e.g. (116.4, 39.9, NaN) is transformed
            // as (116.4, 39.9, 0).
            if (double.IsNaN(Point.Z))
                Point.Z = 0;

            if (TargetCS is GeographicCoordinateSystem)
            {
                _coordTrans.TransCoord(Point.X, Point.Y, Point.Z, out var x, out var y, out var z);
                point = new Point(x, y, z);
            }
            else if (TargetCS is ProjectedCoordinateSystem)
            {
                // The datum transform runs first, then the target's ellipsoid, not this one, does
                // the Gauss projection with the target's zone width and meridian. Z comes from the
                // transform.
                _coordTrans.TransCoord(Point.X, Point.Y, Point.Z, out var x_geograph, out var y_geograph, out var z_geograph);
                ((TargetCS as ProjectedCoordinateSystem).GeographicCoordinate.Ellipsoid as GaussProject).GaussPrjCalculate(x_geograph, y_geograph, out var x, out var y, (TargetCS as ProjectedCoordinateSystem).ZoneWide, (TargetCS as ProjectedCoordinateSystem).Meridian);
                point = new Point(x, y, z_geograph);
            }
            else
            {
                throw new NotImplementedException();
            }

            // Only this general path both notifies the target and stamps the result with TargetCS.
            TargetCS.TransCoordFinished(point);

            point.CoordinateSystem = TargetCS;
            return point;
        }

        /// <summary>
        /// Checks, in order, that a parameter type is set, that pairs exist and that there are at
        /// least 3. It then flattens the pairs and lets the chosen parameter class create and solve
        /// the transform.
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
                // Each row holds one pair: columns 0–2 are the source (Key) X, Y, Z and columns
                // 3–5 the target (Value) X, Y, Z. For example, 4 pairs give a 4×6 array in
                // dictionary enumeration order.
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

            // The solved transform stays in _coordTrans for every later TransCoord call.
            _coordTrans = _coordTransParam.CreateCoordTrans();
            _coordTrans.CalculateTransParam(samePoints, _samePoints.Count);
        }

        /// <summary>坐标转换完成</summary>
        /// <param name="Point">坐标点</param>
        public override void TransCoordFinished(Point Point)
        {
        }

        /// <summary>处理同名点</summary>
        /// <param name="SamePoints">同名点</param>
        public override void DealSamePoints(Dictionary<Point, Point> SamePoints)
        {
        }

        /// <summary>是否是以度为单位的坐标空间坐标系类型</summary>
        /// <param name="coordinateSystemType">坐标系类型</param>
        /// <returns>是否是以度为单位的坐标</returns>
        public static bool IsGeographicCoordinateSystem(CoordinateSystemName coordinateSystemType)
        {
            // The six listed names return true; any other name returns false.
            switch (coordinateSystemType)
            {
                case CoordinateSystemName.CGCS2000:
                case CoordinateSystemName.WGS84:
                case CoordinateSystemName.BD09:
                case CoordinateSystemName.GCJ02:
                case CoordinateSystemName.Xian80:
                case CoordinateSystemName.Beijing54:
                    return true;
                default:
                    return false;
            }
        }

        /// <param name="TargetCS">目标坐标系统</param>
        /// <returns>椭球体是否相等</returns>
        public override bool EllipsoidEqual(ICoordinateSystem TargetCS)
        {
            // A projected target is compared through its underlying geographic ellipsoid; any
            // other kind of target counts as unequal.
            if (TargetCS is GeographicCoordinateSystem)
                return Ellipsoid.IsEqual((TargetCS as GeographicCoordinateSystem).Ellipsoid);
            else if (TargetCS is ProjectedCoordinateSystem)
                return Ellipsoid.IsEqual((TargetCS as ProjectedCoordinateSystem).GeographicCoordinate.Ellipsoid);
            else
                return false;
        }

        /// <summary>获取地理坐标系，根据椭球体长半轴和扁率</summary>
        public static ICoordinateSystem GetCoordinateSystem(double SemiMajorAxis, double InverseFlattening)
        {
            // Returns null when no predefined geographic system uses an ellipsoid equal to the one
            // built from these two values.
            return GetCoordinateSystem(new EllipsoidBase(SemiMajorAxis, InverseFlattening));
        }

        /// <summary>获取地理坐标系，根据椭球体</summary>
        private static ICoordinateSystem GetCoordinateSystem(EllipsoidBase Ellipsoid)
        {
            // Every CoordinateSystemName value is built in Enum.GetValues order, and the first
            // geographic candidate whose ellipsoid IsEqual to the given one is returned, so the
            // earliest enum value wins when names share an ellipsoid.
            var arr = System.Enum.GetValues(typeof(CoordinateSystemName));
            foreach (CoordinateSystemName item in arr)
            {
                var coordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(item, 3, null, true);
                if (coordinateSystem is GeographicCoordinateSystem)
                {
                    var geographicCoordinateSystem = coordinateSystem as GeographicCoordinateSystem;
                    // Candidates without an ellipsoid are skipped rather than compared.
                    if (geographicCoordinateSystem.Ellipsoid != null && geographicCoordinateSystem.Ellipsoid.IsEqual(Ellipsoid))
                        return geographicCoordinateSystem;
                }
            }
            return null;
        }
    }
}
