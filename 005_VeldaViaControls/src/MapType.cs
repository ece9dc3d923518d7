namespace VeldaVia.Controls
{
    /// <summary>
    /// 基础地图类型：电子地图或卫星地图，地图类型按钮在两者之间切换。
    /// </summary>
    public enum MapType
    {
        /// <summary>
        /// Electronic map. The map-type button switches between this and Satellite.
        /// </summary>
        Common,
        Satellite
    }
}
