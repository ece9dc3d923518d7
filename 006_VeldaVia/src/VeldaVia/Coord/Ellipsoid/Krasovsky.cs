/*
 * Defines the Krasovsky reference ellipsoid, with its semi-major axis and flattening set in the
 * constructor.
 */
namespace VeldaVia.Coord.Ellipsoid
{
    /// <summary>
    /// 克拉索夫斯基椭球体
    /// </summary>
    internal class Krasovsky : GaussProject
    {
        public Krasovsky()
            : base()
        {
            SemiMajorAxis = 6378245.0;
            InverseFlattening = 1d / 298.3;
        }

        /// <summary>
        /// 获取椭球体参数类型
        /// </summary>
        /// <returns>返回枚举VeldaVia.Coord.EllipsoidType.Krasovsky</returns>
        public EllipsoidType GetEllipsoidType()
        {
            // Returns a constant rather than comparing the stored axis and flattening.
            return EllipsoidType.Krasovsky;
        }
    }
}
