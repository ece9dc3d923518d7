/*
 * Holds process-wide static settings for the client: main window references, executable and data
 * file names, per-user folders, and web endpoints built on a server base address chosen at run
 * time. Endpoint properties append fixed paths to RemoteUrl, RemoteUrlBak or DownloadUrl. Each of
 * these probes or picks a host on first use through ClientCommon and caches the result for the
 * rest of the process. Some static field initializers read RemoteUrl, RemoteUrlBak and
 * GeoSaaSAppPath. So the first access to any member triggers network probes and may create the
 * data folder before the static constructor runs. CurrentMainWindow depends on the hosting
 * application having assigned its window field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace VeldaVia.Client.Common {
    /// <summary>
    /// 客户端上下文
    /// </summary>
    public class ClientContext {
        #region 程序窗体
        /// <summary>
        /// 模型转换
        /// </summary>
        public static Window GeoConvertMainWindow;
        /// <summary>
        /// 地图浏览
        /// </summary>
        public static Telerik.Windows.Controls.RadRibbonWindow MapBrowserMainWindow;
        /// <summary>
        /// 模型浏览
        /// </summary>
        public static Telerik.Windows.Controls.RadRibbonWindow Map3DBrowserMainWindow;
        #endregion

        #region 程序名称
        /// <summary>
        /// 模型转换
        /// </summary>
        public static string GeoConverterExeName = "GeoConverter.exe";
        /// <summary>
        /// 地图浏览
        /// </summary>
        public static string MapBrowserExeName = "MapBrowser.exe";
        /// <summary>
        /// 3D模型转换
        /// </summary>
        public static string GeoConverter3DExeName = "GeoConverter3D.exe";
        /// <summary>
        /// 三维地图浏览
        /// </summary>
        public static string Map3DBrowserExeName = "Map3DBrowser.exe";
        /// <summary>
        /// OSGB浏览
        /// </summary>
        public static string OSGBBrowserExeName = "OSGBBrowser.exe";
        /// <summary>
        /// 瓦片下载
        /// </summary>
        public static string MapDownloaderExeName = "MapDownloader.exe";
        /// <summary>
        /// 瓦片下载(非管理员)
        /// </summary>
        public static string MapDownloader_NotAdminExeName = "MapDownloader_NotAdmin.exe";
        /// <summary>
        /// 瓦片下载
        /// </summary>
        public static string MapDownloaderPathName = @"\通用地图下载工具\MapDownloader.exe";
        /// <summary>
        /// 瓦片下载(非管理员)
        /// </summary>
        public static string MapDownloader_NotAdminPathName = @"\通用地图下载工具\MapDownloader_NotAdmin.exe";
        #endregion

        #region 数据文件
        /// <summary>
        /// 省份数据文件[Json格式]
        /// </summary>
        public static string ProvinceJsonFile = Path.Combine(GeoSaaSAppPath, "Province.json");
        /// <summary>
        /// 中国行政边界文件[程序目录下]
        /// </summary>
        public static string ChinaBoundaryFile = "ChinaBoundary.shp";
        /// <summary>
        /// 本地Json数据目录[程序目录],其中BaseMap.JSON为省份数据
        /// </summary>
        public static string JSONHOME = AppDomain.CurrentDomain.BaseDirectory;
        #endregion

        #region 权限/版本/链接
        /// <summary>
        /// 客户端身份令牌
        /// </summary>
        public static string TokenID;
        /// <summary>
        /// 单文件转换限制数
        /// </summary>
        internal static int SingleFileConvertMaxCount = 10;
        /// <summary>
        /// 批量文件转换限制数
        /// </summary>
        internal static int MultiFileConvertMaxCount = 10;
        /// <summary>
        /// 主页地址
        /// </summary>
        public static string IndexURL = RemoteUrlBak + "/index";
        /// <summary>
        /// 更新日志Url
        /// </summary>
        public static string UpdateLogURL = RemoteUrlBak + "/softs/geoconversion/update.json";
        /// <summary>
        /// 公众号文章地址
        /// </summary>
        public static string ArticleURL = RemoteUrlBak + "/helpcenter/article";

        /// <summary>
        /// Both caches start as null and are filled by the getters below. An empty value also
        /// counts as unresolved, so the probe runs again on the next read.
        /// </summary>
        private static string _remoteUrl;
        private static string _remoteUrlBak;
        /// <summary>
        /// On first read, tries up to two API hosts in order and keeps the first one whose probe
        /// returns "200". If neither does, it takes RemoteUrlBak, so a first call with no network
        /// can probe up to three hosts before it returns. Every endpoint property below builds on
        /// this value.
        /// </summary>
        internal static string RemoteUrl {
            get {
                if (string.IsNullOrEmpty(_remoteUrl)) {
                    var url = "https://api.geo-service.example/";
                    // The status code comes back as a string and is compared to the text "200", so
                    // any other answer counts as unreachable. 1000 is passed as the probe's
                    // timeout argument.
                    if (ClientCommon.GetWebStatusCode(url, 1000) != "200") {
                        url = "https://api2.geo-service.example/";
                        // This last fallback is never probed, so the getter still returns an
                        // address when no host answered.
                        if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrlBak;
                    }
                    // Once stored, the chosen host stays fixed for this process, even if it goes
                    // down later.
                    _remoteUrl = url;
                }
                return _remoteUrl;
            }
        }

        /// <summary>
        /// Resolves the backup base. Only the first candidate is probed. If it fails, the second is
        /// taken without a check, so each resolution costs exactly one probe and always yields a
        /// non-empty value.
        /// </summary>
        internal static string RemoteUrlBak {
            get {
                if (string.IsNullOrEmpty(_remoteUrlBak)) {
                    var url = "http://api.geo-backup.example/";
                    if (ClientCommon.GetWebStatusCode(url, 1000) != "200") {
                        url = "http://api2.geo-backup.example/";
                    }
                    // IndexURL, UpdateLogURL and ArticleURL read this during type initialization,
                    // so the cache is usually filled before any caller reaches it.
                    _remoteUrlBak = url;
                }
                return _remoteUrlBak;
            }
        }

        /// <summary>
        /// Lazily filled list of download hosts from ClientCommon.GetDownloadUrls. If that call
        /// returns null, the field stays null and the next read calls it again.
        /// </summary>
        private static List<string> _downloadUrls;
        internal static List<string> DownloadUrls {
            get { if (_downloadUrls == null) _downloadUrls = ClientCommon.GetDownloadUrls(); return _downloadUrls; }
            // Assigning a new list does not reset a DownloadUrl that is already cached. Clear
            // DownloadUrl as well if the new list must take effect.
            set { _downloadUrls = value; }
        }

        private static string _downloadUrl;
        /// <summary>
        /// Takes the first entry of DownloadUrls, or RemoteUrl when the list is null or empty, and
        /// caches it. For example, a list of three hosts yields only the first, with no
        /// reachability check.
        /// </summary>
        internal static string DownloadUrl {
            get {
                if (string.IsNullOrEmpty(_downloadUrl)) {
                    // Reading DownloadUrls here can itself trigger the GetDownloadUrls call.
                    if (DownloadUrls == null || DownloadUrls.Count == 0) {
                        _downloadUrl = RemoteUrl;
                    }
                    else {
                        _downloadUrl = DownloadUrls[0];
                    }
                }
                return _downloadUrl;
            }
            // Setting null or an empty string makes the next read derive the value again from the
            // list.
            set { _downloadUrl = value; }
        }
        #endregion

        #region 客户端接口
        /// <summary>
        /// 检查更新
        /// </summary>
        public static string UpdateURL => RemoteUrl + "/GeoConversion/GeoConverter/Check";

        /// <summary>
        /// 注册用户
        /// </summary>
        public static string RegisterURL => RemoteUrl + "/Account/Member/Register";
        /// <summary>
        /// 登录系统
        /// </summary>
        public static string LoginURL => RemoteUrl + "/Account/Member/Login";
        /// <summary>
        /// 退出系统
        /// </summary>
        public static string LogoutURL => RemoteUrl + "/Account/Member/Logout";
        /// <summary>
        /// 修改用户
        /// </summary>
        public static string UserURL => RemoteUrl + "/Account/Member/Identity";
        /// <summary>
        /// 修改密码
        /// </summary>
        public static string PasswordURL => RemoteUrl + "/Account/Member/Password";
        /// <summary>
        /// 用户权限
        /// </summary>
        public static string AuthorityURL => RemoteUrl + "/Account/Member/Authority";
        /// <summary>
        /// 智币转换
        /// </summary>
        public static string ConvertCoinURL => RemoteUrl + "/Account/Member/ConvertCoin";
        /// <summary>
        /// 智币流水
        /// </summary>
        public static string TicketURL => RemoteUrl + "/Account/Member/Ticket";
        /// <summary>
        /// 异常日志记录
        /// </summary>
        public static string ExceptionURL => RemoteUrl + "/GeoConversion/GeoConverter/Exception";
        /// <summary>
        /// 文件下载
        /// </summary>
        public static string ConfigURL => RemoteUrl + "/GeoConversion/GeoConverter/Config";
        /// <summary>
        /// 插件连线
        /// </summary>
        public static string ConnectURL => RemoteUrl + "/GeoConversion/GeoConverter/Connect";
        /// <summary>
        /// 分享统计
        /// </summary>
        public static string ShareURL => RemoteUrl + "/GeoConversion/GeoConverter/Share";
        /// <summary>
        /// 建议反馈
        /// </summary>
        public static string SuggestionsURL => RemoteUrl + "/GeoConversion/GeoConverter/Suggest";
        /// <summary>
        /// 网页通知
        /// </summary>
        public static string NotifyURL => RemoteUrl + "/GeoConversion/GeoConverter/Notify";

        /// <summary>
        /// GIS4CAD
        /// </summary>
        public static string GIS4CADURL => RemoteUrl + "/GIS4CAD/Index";
        /// <summary>
        /// 充值中心
        /// </summary>
        public static string RechargeURL => RemoteUrl + "/Recharge/Index";
        /// <summary>
        /// 会员中心充值
        /// </summary>
        public static string MemberRechargeURL => RemoteUrl + "/Member/Recharge?showId=upgrateinfo&type=TICKETS_CONVERT";
        /// <summary>
        /// 会员中心
        /// </summary>
        public static string MemberURL => RemoteUrl + "/account/member/ticket";
        /// <summary>
        /// 帮助中心
        /// </summary>
        public static string HelpURL => RemoteUrl + "/helpcenter/article/tutorial/geoconversion";

        /// <summary>
        /// 数据下载
        /// </summary>
        public static string DataURL => RemoteUrl + "/softs/geoconversion/data.json";
        /// <summary>
        /// The {0} segment is a numbered format item that has to be substituted before the address
        /// is usable.
        /// </summary>
        public static string DownloadDataURL => DownloadUrl + "/customer/geoconversion/defaultdata/{0}/Data.json";
        /// <summary>
        /// Unlike DownloadDataURL, this one carries a literal named {token} segment rather than a
        /// numbered format item.
        /// </summary>
        public static string DownloadTicketURL => DownloadUrl + "/customer/geoconversion/ticket/{token}/Ticket.json";
        /// <summary>
        /// 图层下载
        /// </summary>
        public static string LayerURL => RemoteUrl + "/softs/geoconversion/layers.json";
        /// <summary>
        /// 公告信息(充值中心的操作名)
        /// </summary>
        public static string GetNotice = "GetNotice";
        #endregion

        #region 运行依赖文件
        /// <summary>
        /// GDAL
        /// </summary>
        public static string GDAL_DownloadURL => RemoteUrl + "/soft/geoconversion/StarGDALTools-v1.1.9.zip";
        /// <summary>
        /// GDAL下载包的临时文件扩展名
        /// </summary>
        public static string GDAL_TempFilePath = ".zip";
        /// <summary>
        /// 瓦片下载
        /// </summary>
        public static string MapDownloader_DownloadURL => RemoteUrl + "/soft/geoconversion/通用地图下载工具v2.0.3.2.zip";
        /// <summary>
        /// 瓦片下载(非管理员)
        /// </summary>
        public static string MapDownloader_NotAdmin_DownloadURL => RemoteUrl + "/soft/geoconversion/MapDownloader_NotAdmin_v1.0.4.zip";
        /// <summary>
        /// 模型转换工具
        /// </summary>
        public static string GeoConverter_DownloadURL => RemoteUrl + "/soft/geoconversion/GeoConverter_x64_v1.8.7.2.zip";
        /// <summary>
        /// 倾斜摄影三维展示工具
        /// </summary>
        public static string Map3DBrowser_DownloadURL => RemoteUrl + "/soft/geoconversion/Map3DBrowser_x64_v1.8.7.2.zip";
        /// <summary>
        /// 中国行政边界
        /// </summary>
        public static string ChinaBoundary_DownloadURL => RemoteUrl + "/soft/geoconversion/ChinaBoundary.zip";
        
        /// <summary>
        /// 工具集--购买地址
        /// </summary>
        public static string LicenseCodeBuyURL => RemoteUrl + $"/pay/index/{MachineInfo.MachineCode}";

        /// <summary>
        /// Microsoft Access Database Engine 下载链接
        /// </summary>
        public static string ACE_x86_DownloadURL {
            // Not cached. Each read probes the external installer link again and, on failure,
            // returns a .zip path on the API host. A caller can therefore receive either an .exe
            // or a .zip address for the same component.
            get {
                var url = "https://download.microsoft.com/download/f/5/0/f5036699-7818-43b7-8aaa-1f84a4b0c096/AccessDatabaseEngine.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/microsoft_access_database_engine_x86.zip";
                return url;
            }
        }
        /// <summary>
        /// Microsoft Access Database Engine x64 下载链接
        /// </summary>
        public static string ACE_x64_DownloadURL {
            // Same probe-then-fallback as the x86 variant, run again on every read.
            get {
                var url = "https://download.microsoft.com/download/f/5/0/f5036699-7818-43b7-8aaa-1f84a4b0c096/AccessDatabaseEngine_X64.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/microsoft_access_database_engine_x64.zip";
                return url;
            }
        }
        /// <summary>
        /// Microsoft Visual C++ 2013 运行库下载
        /// </summary>
        public static string VC_x86_DownloadURL {
            // Probed on every read; the fallback is a .zip on the API host instead of the .exe
            // installer.
            get {
                var url = "https://download.microsoft.com/download/2/E/6/2E61CFA4-993B-4DD4-91DA-3737CD5CD6E3/vcredist_x86.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/VisualCPlus_13_x86.zip";
                return url;
            }
        }
        /// <summary>
        /// Microsoft Visual C++ 2013 运行库 x64 下载
        /// </summary>
        public static string VC_x64_DownloadURL {
            // Same pattern as the x86 runtime link; each read costs one probe.
            get {
                var url = "https://download.microsoft.com/download/2/E/6/2E61CFA4-993B-4DD4-91DA-3737CD5CD6E3/vcredist_x64.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/VisualCPlus_13_x64.zip";
                return url;
            }
        }
        /// <summary>
        /// Visual C++ 运行库下载包的临时文件扩展名
        /// </summary>
        public static string VC_TempFilePath = ".exe";
        /// <summary>
        /// Microsoft .NET Framework 4 大ZIP包 + KB2468871 x86 下载地址
        /// </summary>
        public static string NDP40_KB2468871_x86_DownloadURL {
            // Probed on every read, falling back to a .zip copy on the API host.
            get {
                var url = "https://download.microsoft.com/download/0/A/A/0AAABDA8-08C2-419D-A8F0-8B5161D15E30/WindowsXP-KB2468871-v3-x86.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/WindowsXP-KB2468871-v3-x86.zip";
                return url;
            }
        }
        /// <summary>
        /// Microsoft .NET Framework 4 大ZIP包 + KB2468871 x64 下载地址
        /// </summary>
        public static string NDP40_KB2468871_x64_DownloadURL {
            // Same behaviour as the x86 variant above.
            get {
                var url = "https://download.microsoft.com/download/0/A/A/0AAABDA8-08C2-419D-A8F0-8B5161D15E30/WindowsXP-KB2468871-v3-x64.exe";
                if (ClientCommon.GetWebStatusCode(url, 1000) != "200") url = RemoteUrl + "/soft/geoconversion/WindowsXP-KB2468871-v3-x64.zip";
                return url;
            }
        }
        /// <summary>
        /// KB2533623 x86 下载地址
        /// </summary>
        public static string KB2533623_x86_DownloadURL = RemoteUrl + "";
        /// <summary>
        /// KB2533623 x64 下载地址
        /// </summary>
        public static string KB2533623_x64_DownloadURL = RemoteUrl + "";
        /// <summary>
        /// Microsoft .NET Framework 4.8 下载地址
        /// </summary>
        public static string NDP48_DownloadURL = RemoteUrl + "";
        /// <summary>
        /// WebView2 安装程序下载地址
        /// </summary>
        public static string Webview2Setup_DownloadURL = RemoteUrl + "";
        #endregion

        #region 客户端属性
        /// <summary>
        /// ProgramFiles路径
        /// </summary>
        public static string ProgramFiles {
            // Prefers the ProgramW6432 variable, which on 64-bit Windows names the 64-bit Program
            // Files folder even from a 32-bit process.
            get {
                string path = string.Empty;
                try {
                    path = Environment.GetEnvironmentVariable("ProgramW6432");
                }
                catch {
                }
                // An unset variable gives null, so the SpecialFolder lookup supplies the path
                // instead.
                if (string.IsNullOrWhiteSpace(path)) path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                return path;
            }
        }
        /// <summary>
        /// ProgramFilesX86路径
        /// </summary>
        public static string ProgramFilesX86 {
            // Same pattern using the ProgramFiles(x86) variable, which 32-bit Windows does not
            // define, so the SpecialFolder value is used there.
            get {
                string path = string.Empty;
                try {
                    path = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }
                catch {
                }
                if (string.IsNullOrWhiteSpace(path)) path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                return path;
            }
        }

        /// <summary>
        /// 数据目录：系统默认数据在此文件夹内
        /// </summary>
        public static string CachePath {
            // Reading this property has a side effect: it creates the UserData folder, and
            // GeoSaaSAppPath with it, if either is missing.
            get {
                string path = Path.Combine(GeoSaaSAppPath, "UserData");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// 客户端数据目录
        /// </summary>
        public static string GeoSaaSAppPath {
            // Per-user roaming application-data folder plus a fixed subfolder, created on demand.
            // ProvinceJsonFile's initializer calls this, so loading the class can already create
            // it.
            get {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"BravaLia\GeoSaaS");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// 组件安装目录:安装的组件解压到客户端数据目录,IsInstalled在此查找
        /// </summary>
        public static string RaldeRixAppPath => GeoSaaSAppPath;

        /// <summary>
        /// 运行工具的目录
        /// </summary>
        public static string MapToolsExePath => Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).Parent.FullName + MapDownloaderPathName;

        /// <summary>
        /// 程序运行后的标记
        /// </summary>
        public static string CallExeName => Assembly.GetEntryAssembly().Location.Substring(Assembly.GetEntryAssembly().Location.LastIndexOf(Path.DirectorySeparatorChar) + 1).Replace(".dll", "");

        /// <summary>
        /// 当前程序的版本
        /// </summary>
        public static Version CallExeVersion => new Version(FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).ProductVersion);
        /// <summary>
        /// 当前窗体
        /// </summary>
        public static ContentControl CurrentMainWindow {
            // Matches the entry assembly's file name from CallExeName, ignoring case, against the
            // three executable names and returns that application's window field. For example, a
            // process started from MapBrowser.exe gets MapBrowserMainWindow. All three fields
            // convert to ContentControl.
            get {
                if (CallExeName.Equals(GeoConverterExeName, StringComparison.OrdinalIgnoreCase)) return GeoConvertMainWindow;
                else if (CallExeName.Equals(MapBrowserExeName, StringComparison.OrdinalIgnoreCase)) return MapBrowserMainWindow;
                else if (CallExeName.Equals(Map3DBrowserExeName, StringComparison.OrdinalIgnoreCase)) return Map3DBrowserMainWindow;
                // Returned when the name matches none of the three, and also comes back when the
                // matching field has not been assigned yet.
                return null;
            }
        }
        #endregion

        #region 构造
        /// <summary>
        /// Runs once per process, right after all static field initializers above, including their
        /// address probes and folder creation.
        /// </summary>
        static ClientContext() {
            // An exception escaping here, or from any field initializer, leaves the type unusable:
            // that access and every later one to a ClientContext member throws
            // TypeInitializationException.
            ValideAssembly.ValideCallingAssembly();
        }
        #endregion
    }
}
