/*
 * Defines a Gauss–Krüger projected system on the CGCS2000 ellipsoid. It turns its zone width and
 * central meridian into WKT and converts single points to other systems. The three constructors
 * chain to the first, which sets the name, geographic base and zone settings; the other two then
 * store either transformation parameters or same-point pairs in the base fields. Info fills the
 * Resource.CGCS_2000_GK template and parses the result with ProjNet. TransCoord swaps the axes of
 * seven-digit X values, calls the base transform, applies a PositionUtil offset for BD09 or GCJ02
 * targets and then swaps the axes back.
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
    class CGCS2000Proj : ProjectedCoordinateSystem
    {
        /// <summary>
        /// 新建CGCS2000坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CGCS2000Proj(double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
        {
            base.Name = "GCS_China_Geodetic_Coordinate_System_2000";
            GeographicCoordinate = new GeographicCoordinateSystem(CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.CGCS2000));
            this.ZoneWide = ZoneWide;
            this.Meridian = Meridian;
            this.IsContianProjNO = IsContianProjNO;
        }

        /// <summary>
        /// 新建CGCS2000坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="Param">坐标转换参数</param>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CGCS2000Proj(CoordTransParamBase Param, double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
            : this(ZoneWide, Meridian, IsContianProjNO)
        {
            // Only the field is set; unlike SetCoordTransParam in CoordinateSystem, this
            // constructor does not build _coordTrans from Param.
            _coordTransParam = Param;
        }

        /// <summary>
        /// 新建CGCS2000坐标系高斯投影坐标系统
        /// </summary>
        /// <param name="SamePoints">重合点</param>
        /// <param name="ZoneWide">分带宽度：3°或6°</param>
        /// <param name="Meridian">子午线：为0时不使用，使用带号计算得到的子午线值</param>
        /// <param name="IsContainProjNO">投影号是否在坐标中，决定WKT中是否设置带号</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CGCS2000Proj(Dictionary<Point, Point> SamePoints, double ZoneWide = 3, double? Meridian = null, bool IsContianProjNO = true)
            : this(ZoneWide, Meridian, IsContianProjNO)
        {
            _samePoints = SamePoints;
        }

        /// <summary>
        /// 获取坐标系统的WKT
        /// </summary>
        public override IInfo Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                #region 本地值
                string str_ProjNO, str_projType, str_WKT;
                #endregion

                // With no meridian there is nothing to write into the WKT, so the getter returns
                // null instead of a parsed system.
                if (!Meridian.HasValue) return null;

                str_ProjNO = string.Empty;
                str_projType = "GK_";

                // When the zone number is part of the coordinates, the type name ends in the
                // number from GaussProject.GetProjNO, and that number is also passed as {1}.
                // Otherwise {1} stays empty and the name ends in the meridian itself, e.g.
                // ZoneWide 3 and Meridian 117 give "GK_3Degree_117".
                if (IsContianProjNO)
                {
                    double meridian = Meridian.Value;

                    //在重新在分带列表中提取时，会错位，得到错误的子午线
                    //回算时再按带号计算
                    if (ZoneWide == 6.0) meridian += 3.0;

                    str_ProjNO = Coord.Ellipsoid.GaussProject.GetProjNO(ZoneWide, meridian).ToString();
                    str_projType += ZoneWide.ToString() + "Degree_" + str_ProjNO;
                }
                else
                {
                    str_projType += ZoneWide.ToString() + "Degree_" + Meridian.ToString();
                }

                // The template is filled with the type name as {0}, the zone number or an empty
                // string as {1}, the unchanged meridian as {2} and the projection name as {3}, and
                // the resulting text is parsed into the returned info.
                str_WKT = string.Format(Resource.CGCS_2000_GK, str_projType, str_ProjNO, Meridian.Value, "Gauss_Kruger");
                return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(str_WKT);
            }
        }

        /// <summary>
        /// 获取坐标系统类型：CGCS2000_高斯投影
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Coord.CoordinateSystemName.CGCS2000Proj; }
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

            // An integer part seven characters long, e.g. X = 3456789.5 giving "3456789", swaps X
            // and Y before the base transform; xyAtChange records that the order must be restored.
            if (((int)Point.X).ToString().Length == 7)// 213.....
            {
                Common.SwapXY(Point);
                xyAtChange = true;
            }

            // Point now refers to the base result, so the offset and the swap-back below act on
            // the returned point.
            Point = base.TransCoord(TargetCS, Point);

            // Only X and Y are copied from the PositionUtil result, so the Z produced by the base
            // transform is kept.
            if (TargetCS is BD09)
            {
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

            // Swapping the result back returns it in the same axis order the caller supplied.
            if (xyAtChange) Common.SwapXY(Point);

            return Point;
        }
    }
}
