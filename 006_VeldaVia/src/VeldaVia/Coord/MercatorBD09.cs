/*
 * Treats X/Y as Baidu Mercator coordinates over a BD09 geographic base. TransCoord turns them into
 * longitude and latitude through MCObject and returns them directly for a BD09 target. For any
 * other target it passes them through PositionUtil.bd09_To_Gps84, then hands targets other than
 * WGS84 and CGCS2000 to the base transform.
 */
using ProjNet.CoordinateSystems;
using ProjNet.IO.CoordinateSystems;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 百度墨卡托投影坐标系统
    /// </summary>
    class MercatorBD09 : ProjectedCoordinateSystem
    {
        /// <summary>
        /// 新建百度墨托卡投影坐标系统
        /// </summary>
        public MercatorBD09()
        {
            base.Name = "MERCATOR_BAIDU";
            // Unlike the Mercator constructor, this one does not reject a non-geographic factory
            // result; the as cast leaves GeographicCoordinate null.
            GeographicCoordinate = CoordinateSystemFactory.CreateCoordinateSystem(CoordinateSystemName.BD09, 3.0) as GeographicCoordinateSystem;
        }

        /// <summary>
        /// 获取坐标系统类型：百度墨卡托投影坐标系统
        /// </summary>
        public override CoordinateSystemName CoordinateSystemName
        {
            get { return Coord.CoordinateSystemName.MercatorBD09; }
        }

        /// <summary>
        /// 将1个点转换成目标坐标系
        /// </summary>
        /// <param name="TargetCS">目标坐标系统</param>
        /// <param name="Point">点</param>
        /// <returns></returns>
        public override Point TransCoord(ICoordinateSystem TargetCS, Point Point)
        {
            MCObject mCObject = new MCObject(Point.X, Point.Y, true);
            Point = new Point(mCObject.Longitude, mCObject.Latitude);
            if (TargetCS is BD09) return Point;
            else
            {
                Point = PositionUtil.bd09_To_Gps84(Point.X, Point.Y);
                // For WGS84 and CGCS2000 targets the bd09_To_Gps84 result is final; every other
                // target receives it as input to the base transform.
                if (!(TargetCS is WGS84) && !(TargetCS is CGCS2000)) Point = base.TransCoord(TargetCS, Point);
                return Point;
            }
        }
    }
}
