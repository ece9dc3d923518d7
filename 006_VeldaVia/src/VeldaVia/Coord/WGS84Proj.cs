/*
 * Defines a Gauss–Krüger projected system named GCS_WGS_1984_Extend, built like CGCS2000Proj. The
 * constructors chain to the first, which sets the name, geographic base and zone settings; the
 * other two store either transformation parameters or same-point pairs. TransCoord swaps the axes
 * of seven-digit X values and calls the base transform. It then copies a PositionUtil offset into
 * X and Y for BD09 or GCJ02 targets and swaps the axes back.
 */
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 高斯-克吕格投影坐标系统
    /// </summary>
    class WGS84Proj : ProjectedCoordinateSystem
    {
        /// <summary>
        /// 新建WGS84坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WGS84Proj(double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
        {
            base.Name = "GCS_WGS_1984_Extend";
            GeographicCoordinate = new GeographicCoordinateSystem(CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.CGCS2000));
            this.ZoneWide = ZoneWide;
            this.Meridian = Meridian;
            this.IsContianProjNO = IsContianProjNO;
        }

        /// <summary>
        /// 新建WGS84坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="Param">坐标转换参数</param>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WGS84Proj(CoordTransParamBase Param, double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
            : this(ZoneWide, Meridian, IsContianProjNO)
        {
            // Only the field is set; this constructor does not build _coordTrans from Param.
            _coordTransParam = Param;
        }

        /// <summary>
        /// 新建WGS84坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="SamePoints">重合点</param>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WGS84Proj(Dictionary<Point, Point> SamePoints, double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
            : this(ZoneWide, Meridian, IsContianProjNO)
        {
            // Only the dictionary is stored; _coordTransParamType stays None, as it does after the
            // other constructors.
            _samePoints = SamePoints;
        }

        /// <summary>
        /// 获取坐标系统类型：WGS84_高斯投影
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Coord.CoordinateSystemName.WGS84Proj; }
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
            bool xyAtChange = false;
            #endregion

            // An integer part seven characters long, e.g. X = 4321098.7 giving "4321098", swaps X
            // and Y before the base transform; the flag restores the order on the result at the
            // end.
            if (((int)Point.X).ToString().Length == 7)// 213.....
            {
                Common.SwapXY(Point);
                xyAtChange = true;
            }

            // Point now refers to the base result, and the offset and swap-back below act on that
            // returned point.
            Point = base.TransCoord(TargetCS, Point);

            if (TargetCS is BD09)
            {
                // Only X and Y take the PositionUtil result; the Z from the base transform
                // remains.
                Point p = PositionUtil.Gps84_To_bd09(Point.X, Point.Y);
                Point.X = p.X;
                Point.Y = p.Y;
            }
            else if (TargetCS is GCJ02)
            {
                Point p = PositionUtil.gps84_To_Gcj02(Point.X, Point.Y);
                Point.X = p.X;
                Point.Y = p.Y;
            }

            // The swap-back puts the result in the axis order the caller supplied.
            if (xyAtChange) Common.SwapXY(Point);

            return Point;
        }
    }
}
