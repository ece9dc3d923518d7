/*
 * Represents a Mercator projection over a WGS84, CGCS2000, BD09 or GCJ02 geographic base, chosen
 * at construction and reflected in the name. TransCoord first turns the point's X/Y into longitude
 * and latitude with MercatorTransfer.mercator2lonlat. For a geographic target it then applies a
 * PositionUtil offset chosen from the source and target datums; for any other target it hands a
 * point to the base transform. Info parses the Resource.WGS_1984_World_Mercator WKT whatever base
 * was chosen.
 */
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 墨卡托投影坐标系统
    /// </summary>
    class Mercator : ProjectedCoordinateSystem
    {
        /// <summary>
        /// 新建墨卡托投影坐标系统
        /// </summary>        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mercator()
            : this(CoordinateSystemName.WGS84)
        { }

        /// <summary>
        /// 新建墨卡托投影坐标系统
        /// </summary>
        /// <param name="coordinateSystemType">坐标系统类型：WGS84/BD09/GCJ02</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mercator(CoordinateSystemName coordinateSystemType)
        {
            // WGS84 and CGCS2000 share the name "MERCATOR"; any name other than these four leaves
            // Name unchanged.
            if (coordinateSystemType == CoordinateSystemName.WGS84 || coordinateSystemType == CoordinateSystemName.CGCS2000)
                base.Name = "MERCATOR";
            else if (coordinateSystemType == CoordinateSystemName.BD09)
                base.Name = "MERCATOR_BAIDU";
            else if (coordinateSystemType == CoordinateSystemName.GCJ02)
                base.Name = "MERCATOR_GCJ02";

            // The factory must return a geographic system for the given name, or construction
            // fails with CoordTransException. The zone width 3.0 is passed whatever the name.
            ICoordinateSystem coordinateSystem = CoordinateSystemFactory.CreateCoordinateSystem(coordinateSystemType, 3.0);
            if (coordinateSystem is GeographicCoordinateSystem)
                this.GeographicCoordinate = coordinateSystem as GeographicCoordinateSystem;
            else
                throw new CoordTransException("构造Mercator坐标系统失败！原因:WGS84椭球体设置错误");
        }

        /// <summary>
        /// 新建墨卡托投影坐标系统
        /// </summary>
        /// <param name="coordinateSystemType">坐标系统类型：WGS84/BD09/GCJ02</param>
        /// <param name="Param">坐标系统转换参数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mercator(CoordinateSystemName coordinateSystemType, CoordTransParamBase Param)
            : this(coordinateSystemType)
        {
            // Only the field is set, so this constructor does not build _coordTrans from Param.
            _coordTransParam = Param;
        }

        /// <summary>
        /// 新建墨卡托投影坐标系统
        /// </summary>
        /// <param name="coordinateSystemType">坐标系统类型：WGS84/BD09/GCJ02</param>
        /// <param name="samePoints">重合点</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mercator(CoordinateSystemName coordinateSystemType, Dictionary<Point, Point> samePoints)
            : this(coordinateSystemType)
        {
            _samePoints = samePoints;
        }

        /// <summary>
        /// 获取坐标系统的WKT
        /// </summary>
        public override IInfo Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The same WKT resource is parsed for every geographic base, including BD09 and
                // GCJ02.
                return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(Resource.WGS_1984_World_Mercator);
            }
        }

        /// <summary>
        /// 获取坐标系统类型：墨卡托投影
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Coord.CoordinateSystemName.Mercator; }
        }

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="Point">点</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            #region 本地值
            double gcjX = 0;
            double gcjY = 0;
            #endregion

            // The input X/Y are read as Mercator values; gcjX and gcjY receive the unprojected
            // pair that newPoint is built from.
            MercatorTransfer.mercator2lonlat(Point.X, Point.Y, out gcjX, out gcjY);
            // A NaN height is set to 0 on the caller's own point, so the caller sees the change.
            // The same point is also the one passed to the base transform when the target is
            // Mercator or MercatorBD09.
            if (double.IsNaN(Point.Z)) Point.Z = 0.0;
            Point newPoint = new Point(gcjX, gcjY, Point.Z);

            // Geographic targets are handled directly through the offset functions. Mercator
            // targets go to the base transform with the metres, which it unprojects and offsets
            // itself; other projected targets get the unprojected point, with no offset correction.
            if (TargetCS is GeographicCoordinateSystem)
            {
                // The source and target datums pick the offset, e.g. a GCJ02 base with a BD09
                // target goes through gcj02_To_Bd09. When both fall in the same group, such as
                // WGS84 to CGCS2000, or the target matches no branch, newPoint keeps the
                // unprojected values.
                if (GeographicCoordinate is GCJ02)
                {
                    if (TargetCS is BD09) newPoint = PositionUtil.gcj02_To_Bd09(newPoint.X, newPoint.Y);
                    else if (TargetCS is WGS84 || TargetCS is CGCS2000) newPoint = PositionUtil.gcj_To_Gps84(newPoint.X, newPoint.Y);
                }
                else if (GeographicCoordinate is BD09)
                {
                    if (TargetCS is GCJ02) newPoint = PositionUtil.bd09_To_Gcj02(newPoint.X, newPoint.Y);
                    else if (TargetCS is WGS84 || TargetCS is CGCS2000) newPoint = PositionUtil.bd09_To_Gps84(newPoint.X, newPoint.Y);
                }
                else if (GeographicCoordinate is WGS84 || GeographicCoordinate is CGCS2000)
                {
                    if (TargetCS is BD09) newPoint = PositionUtil.Gps84_To_bd09(newPoint.X, newPoint.Y);
                    else if (TargetCS is GCJ02) newPoint = PositionUtil.gps84_To_Gcj02(newPoint.X, newPoint.Y);
                }

                // newPoint may now be a PositionUtil result, so the height is copied back from the
                // input point.
                newPoint.Z = Point.Z;
                return newPoint;
            }
            else return base.TransCoord(TargetCS, TargetCS is Mercator || TargetCS is MercatorBD09 ? Point : newPoint);
        }
    }
}
