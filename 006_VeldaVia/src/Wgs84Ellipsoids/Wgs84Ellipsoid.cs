/*
 * Defines the WGS84 reference ellipsoid: the constructor sets the same semi-major axis as the
 * CGCS2000 ellipsoid and a flattening differing only in late decimals, and GetWgs84EllipsoidType
 * reports its type.
 */
using VeldaVia.Coord;

namespace Wgs84Ellipsoids
{
    /// <summary>
    /// WGS84椭球参考信息
    /// </summary>
    internal class Wgs84Ellipsoid : EllipsoidBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Wgs84Ellipsoid()
        {
            SetSemiMajorAxis(6378137.000000000000);
            SetFlattening(0.0033528106647474805);
        }

        /// <summary>
        /// 椭球类型：WGS84
        /// </summary>
        /// <returns>椭球类型</returns>
        public EllipsoidType GetWgs84EllipsoidType()
        {
            return VeldaVia.Coord.EllipsoidType.WGS84;
        }
    }
}
