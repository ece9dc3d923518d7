/*
 * Holds process-wide static settings: switches for recharge checks and online mode, the default
 * tile cache path, the product name and version read from the running assembly, and the download
 * and ticket service addresses. Other code reads these members directly. For example,
 * Common.IsValideVIP consults IsRecharge, and IsPermanentVIP passes VersionInfo to
 * ClientCommon.GetUser. The fields are plain mutable statics with no locking.
 */
using GMap.NET.WindowsForms.Markers;
using log4net;
using VeldaVia.Client.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using System.Windows.Forms;

using GMap = GMap.NET.WindowsForms.GMapControl;
using GeoAPI = NetTopologySuite.Geometries;
using Geo = Geo.Geometries;
using Timer = System.Timers.Timer;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 程序上下文
    /// </summary>
    class AppContext
    {
        /// <summary>
        /// When false, both IsValideVIP overloads in Common return true without looking at the
        /// user.
        /// </summary>
        internal static bool IsRecharge = true;  //是否启用了充值认证
        internal static bool IsOnline = true;  //是否在线模式
        internal static string DefaultTilePathName = @"Bin\mapcache\"; //默认缓存地图路径

        #region 软件标题及版本信息

        /// <summary>
        /// 产品名称
        /// </summary>
        internal static string SoftName
        {
            // Replace removes every occurrence of the prefix in the name, not just a leading one.
            get { return Assembly.GetExecutingAssembly().GetName().Name.Replace("IEF.", ""); }
        }

        /// <summary>
        /// 软件版本信息（显示格式：1.0.3.3169）
        /// </summary>
        internal static string VersionInfo
        {
            // Version.ToString yields all four components, as in the format shown above.
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        #endregion

        #region 数据服务地址(在线模式下的数据下载)

        internal static string GISTongDownloadUrl = "http://download.mapservice.example/";
        internal static string GISTongTicketUrl = "tk.mapservice.example/GeoServerInfoHandler.ashx?";

        #endregion

    }
}
