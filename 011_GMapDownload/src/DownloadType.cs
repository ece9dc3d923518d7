using System.ComponentModel;

namespace GMapDownload
{
    /// <summary>
    /// 下载数据的类型。DownloadCfgForm 按它选择页签和区域面板；图层类型（从 EcoEnv 起）都在“其他矢量”页签，
    /// 所以它们排在 EcoEnv 之后。描述为其名称，主窗口的下载菜单显示它。
    /// </summary>
    public enum DownloadType
    {
        /// <summary>
        /// Values count up from 0 in this order. Inserting a member shifts every later value, and
        /// so does anything that compares or stores them as numbers.
        /// </summary>
        [Description("栅格地图")] Raster,
        [Description("行政区划")] Region,
        [Description("建筑物")] Building,
        [Description("POI")] POI,
        [Description("高程")] DEM,
        [Description("三维模型")] Model,
        [Description("道路网")] Road,
        [Description("行政区划边界")] AdministraDiv,
        [Description("生态环境")] EcoEnv,
        [Description("河流")] Waterway,
        [Description("水系面")] Water,
        [Description("铁路")] Railway,
        [Description("土地利用")] Landuse,
        [Description("交通设施点")] TrafficPoint,
        [Description("交通设施面")] TrafficPolygon,
        [Description("交通运输点")] TransportPoint,
        [Description("交通运输面")] TransportPolygon,
        [Description("其他矢量")] OtherVector
    }
}
