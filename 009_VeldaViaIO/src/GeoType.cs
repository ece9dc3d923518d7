namespace VeldaVia.IO
{
    /// <summary>
    /// 几何类型
    /// </summary>
    public enum GeoType
    {
        /// <summary>
        /// 空
        /// </summary>
        Null,

        /// <summary>
        /// 点
        /// </summary>
        Point,

        /// <summary>
        /// 线
        /// </summary>
        Line,

        /// <summary>
        /// 面
        /// </summary>
        Fill,

        /// <summary>
        /// 文本
        /// </summary>
        Text
    }
}
