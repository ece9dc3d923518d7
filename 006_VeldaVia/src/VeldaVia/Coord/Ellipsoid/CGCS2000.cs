/*
 * Defines the CGCS2000 reference ellipsoid by setting its semi-major axis in metres and its
 * flattening at construction.
 */
namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// 中国大地坐标系2000，参考椭球参数
    /// </summary>
    internal class CGCS2000 : GaussProject
    {
        public CGCS2000()
            : base()
        {
            // Shares this axis with WGS84, so only the flattening tells the two apart.
            SemiMajorAxis = 6378137.0;
            // CGCS2000的扁率：CGCS2000与地球质心重合，CGCS2000椭球短轴与地球自转轴重合
            InverseFlattening = 1d / 298.257222101;
        }

        /// <summary>
        /// 获取椭球体参数类型
        /// </summary>
        /// <returns>返回枚举VeldaVia.Coord.EllipsoidType.CGCS2000</returns>
        public EllipsoidType GetEllipsoidType()
        {
            return EllipsoidType.CGCS2000;
        }
    }
}
