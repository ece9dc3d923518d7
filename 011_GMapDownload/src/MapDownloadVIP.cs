using VeldaVia.Client.Common;

namespace GMapDownload
{
    /// <summary>
    /// 地图下载会员：按哪个产品统计每天的下载次数（与充值界面购买的产品相同）。
    /// </summary>
    internal static class MapDownloadVIP
    {
        /// <summary>
        /// A const, so every use of it is fixed at compile time.
        /// </summary>
        internal const ProductName ProductEnum = ProductName.VeldaVia_MapDL;
    }
}
