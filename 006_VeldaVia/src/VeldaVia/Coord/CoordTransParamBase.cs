using System.Collections.Generic;

namespace VeldaVia.Coord
{
    /// <summary>
    /// 坐标转换参数（四参数、七参数）的基类
    /// </summary>
    public abstract class CoordTransParamBase
    {
        /// <summary>
        /// 参数是否全部未设置
        /// </summary>
        public abstract bool IsNull();

        /// <summary>
        /// 由同名点计算转换参数；基类不保存参数，由派生类计算
        /// </summary>
        /// <param name="samePoints">同名点：Key为原坐标点，Value为目标坐标点</param>
        public virtual void CalculateTransParam(Dictionary<Point, Point> samePoints)
        {
        }

        /// <summary>
        /// 创建使用本参数的坐标转换方法
        /// </summary>
        internal abstract ICoordTrans CreateCoordTrans();
    }
}
