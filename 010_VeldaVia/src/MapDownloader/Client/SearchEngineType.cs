using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using GMap.NET.MapProviders;
using Newtonsoft;
using Newtonsoft.Json;
using NTSD = NetTopologySuite.Geometries;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 搜索引擎类型
    /// </summary>
    public enum SearchEngineType
    {
        /// <summary>
        /// 高德
        /// </summary>
        AMAP,
        /// <summary>
        /// 百度
        /// </summary>
        BAIDU,
        /// <summary>
        /// 腾讯
        /// </summary>
        TENCENT
    }
}
