/*
 * Represents the Xian 80 geographic system on the IUGG1975 ellipsoid. The chained constructors can
 * also store transformation parameters or same-point pairs. Info parses the Resource.GCS_Xian_1980
 * WKT. TransCoord reorders X and Y when only the swapped pair passes
 * CoordTrans.IsChinaGeographicCoordinate, calls the base transform, and restores the caller's
 * order on the result.
 */
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;
using System.Runtime.CompilerServices;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 西安80坐标系统
    /// </summary>
    class Xian80 : GeographicCoordinateSystem
    {
        /// <summary>
        /// 构建西安80地理坐标系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Xian80()
        {
            base.Name = "Xian 80";
            this.Ellipsoid = CoordinateSystemFactory.CreateEllipsoid(EllipsoidType.IUGG1975);
        }

        /// <summary>
        /// 构建西安80地理坐标系
        /// <param name="Param">坐标转换参数</param>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Xian80(CoordTransParamBase Param): this()
        {
            // Only the field is set; this constructor does not build _coordTrans from Param.
            _coordTransParam = Param;
        }

        /// <summary>
        /// 构建西安80地理坐标系
        /// <param name="SamePoints">重合点</param>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Xian80(Dictionary<Point, Point> SamePoints)
            : this()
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
                return ProjNet.IO.CoordinateSystems.CoordinateSystemWktReader.Parse(Resource.GCS_Xian_1980);
            }
        }

        /// <summary>
        /// 获取坐标系统类型：西安80地理坐标系
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Coord.CoordinateSystemName.Xian80; }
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

            // The swap happens only when (X, Y) fails the check and (Y, X) passes it; if both
            // pairs pass, or neither does, the order is kept as given.
            if (!CoordTrans.IsChinaGeographicCoordinate(Point.X, Point.Y) && CoordTrans.IsChinaGeographicCoordinate(Point.Y, Point.X))
            {
                Common.SwapXY(Point);
                xyAtChange = true;
            }

            // Point now holds the base result, so the swap-back below reorders that result into
            // the caller's axis order.
            Point = base.TransCoord(TargetCS, Point);

            if (xyAtChange) Common.SwapXY(Point);

            return Point;
        }
    }
}
