namespace VeldaVia.Coord
{
    /// <summary>
    /// Implementations compute their parameters from control point pairs before transforming.
    /// TransCoord is expected to use the Param that was calculated or set beforehand.
    /// </summary>
    interface ICoordTrans
    {
        /// <summary>
        /// 获取或设置转换参数
        /// </summary>
        CoordTransParamBase Param { get; set; }
        /// <summary>
        /// 计算坐标转换参数
        /// </summary>
        /// <param name="inputNum">相同点的二维或三维坐标</param>
        /// <param name="varNum">相同点数</param>
        void CalculateTransParam(double[,] inputNum, int varNum);
        /// <summary>
        /// 坐标转换方法
        /// </summary>
        /// <param name="x1">当前点的x</param>
        /// <param name="y1">当前点的y</param>
        /// <param name="z1">当前点的z</param>
        /// <param name="x2">当前点转换后的x</param>
        /// <param name="y2">当前点转换后的y</param>
        /// <param name="z2">当前点转换后的z</param>
        void TransCoord(double x1, double y1, double z1, out double x2, out double y2, out double z2);
    }
}
