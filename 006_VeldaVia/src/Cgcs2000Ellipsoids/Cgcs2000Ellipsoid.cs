/*
 * Defines the CGCS2000 reference ellipsoid: the constructor fixes its semi-major axis and
 * flattening on the shared EllipsoidBase state, and GetCgcs2000EllipsoidType reports the type
 * through its own method.
 */
using VeldaVia.Coord;

namespace Cgcs2000Ellipsoids
{
    /// <summary>
    /// 国家2000椭球坐标系参考信息
    /// </summary>
    internal class Cgcs2000Ellipsoid : EllipsoidBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Cgcs2000Ellipsoid()
        {
            SetSemiMajorAxis(6378137.0);
            SetFlattening(0.003352810681182319);
        }
        
        /// <summary>
        /// 椭球类型：CGCS2000
        /// </summary>
        /// <returns>椭球类型</returns>
        public EllipsoidType GetCgcs2000EllipsoidType()
        {
            return VeldaVia.Coord.EllipsoidType.CGCS2000;
        }
    }
}
