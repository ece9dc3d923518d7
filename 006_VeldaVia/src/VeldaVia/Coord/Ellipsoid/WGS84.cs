/*
 * Defines the WGS-84 reference ellipsoid, setting its semi-major axis in metres and its flattening
 * in the constructor.
 */
namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// WGS-84世界大地坐标测量系统，参考椭球体参数
    /// </summary>
    internal class WGS84 : GaussProject
    {
        public WGS84()
            : base()
        {
            SemiMajorAxis = 6378137.0;
            // Stores the flattening f directly, about 0.0033528, not the reciprocal 298.257223563.
            InverseFlattening =1d / 298.257223563;
        }

        /// <summary>
        /// 获取椭球体参数类型
        /// </summary>
        /// <returns>返回枚举VeldaVia.Coord.EllipsoidType.WGS84</returns>
        public EllipsoidType GetEllipsoidType()
        {
            return EllipsoidType.WGS84;
        }
    }
}
