namespace VeldaVia.Controls
{
    /// <summary>
    /// 基础地图名称，即 MapControl.LoadBaseMap 认得的名称。
    /// </summary>
    public static class BaseMap
    {
        public const string GoogleMap = "Google地图";
        public const string GoogleTerrain = "OpenTopoMap地形地图";
    }
}
