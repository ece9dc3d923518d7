namespace GMapDownload
{
    /// <summary>
    /// 下载数据的类型。DownloadCfgForm 按它选择页签和区域面板；图层类型（从 EcoEnv 起）都在“其他矢量”页签，
    /// 所以它们排在 EcoEnv 之后。
    /// </summary>
    public enum DownloadType
    {
        Raster,
        Region,
        Building,
        POI,
        DEM,
        Model,
        Road,
        AdministraDiv,
        EcoEnv,
        Waterway,
        Water,
        Railway,
        Landuse,
        TrafficPoint,
        TrafficPolygon,
        TransportPoint,
        TransportPolygon,
        OtherVector
    }
}
