/*
 * Defines the IUGG 1975 reference ellipsoid, whose constructor fixes its semi-major axis in metres
 * and its flattening.
 */
namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// 1975年国际大地测量及地球物理联合会推荐的椭球体参数
    /// </summary>
    internal class IUGG1975 : GaussProject
    {
        public IUGG1975()
            : base()
        {
            SemiMajorAxis = 6378140.0;
            // Holds the flattening f itself, about 0.00335, not its reciprocal 298.257.
            InverseFlattening = 1d / 298.257;
        }

        /// <summary>
        /// 获取椭球体参数类型
        /// </summary>
        /// <returns>返回枚举VeldaVia.Coord.EllipsoidType.IUGG1975</returns>
        public EllipsoidType GetEllipsoidType()
        {
            return EllipsoidType.IUGG1975;
        }
    }
}
