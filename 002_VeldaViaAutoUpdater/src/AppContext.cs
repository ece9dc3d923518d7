/*
 * Picks and caches the server address the updater uses, probing candidate hosts with HEAD requests
 * and falling back in a fixed order: two primary hosts, then the backup chain in RemoteUrlBak. It
 * also supplies the local download folder, creating it on demand, and the running executable's
 * file name. Resolved URLs are kept in static fields, so the probing runs once per process.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace VeldaVia.AutoUpdater {
    internal class AppContext {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AppContext()
        {
        }
        /// <summary>
        /// Caches for RemoteUrl and RemoteUrlBak; an empty value means not yet resolved.
        /// </summary>
        static string _remoteUrl;
        static string _remoteUrlBak;

        // 远端地址
        internal static string RemoteUrl {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (string.IsNullOrEmpty(_remoteUrl)) {
                    var remoteUrl = "http://203.0.113.10:8081/client/";

                    // 如果主线不通 使用备线
                    if(GetWebStatusCode(remoteUrl) != "200") {

                        remoteUrl = "http://203.0.113.11:8081/client/";
                        if (GetWebStatusCode(remoteUrl) != "200") {
                            // Both primaries failed, so this defers to RemoteUrlBak, which may
                            // probe once more; a first access can wait through up to four
                            // one-second timeouts.
                            remoteUrl = RemoteUrlBak;
                        }
                    }
                    _remoteUrl = remoteUrl;
                }

                return _remoteUrl;
            }
        }

        // 备用远端地址
        internal static string RemoteUrlBak {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (string.IsNullOrEmpty(_remoteUrlBak)) {
                    string remoteUrl = "http://backup.example/client/";
                    if (GetWebStatusCode(remoteUrl) != "200") {
                        // The last fallback is used without checking, so this property always
                        // yields a non-empty address.
                        remoteUrl = "http://203.0.113.12:8080/client/";
                    }
                    _remoteUrlBak = remoteUrl;
                }

                return _remoteUrlBak;
            }
        }

        // 升级包下载目录
        internal static string UpdateFolder {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Not cached: the path is rebuilt, and the folder created if absent, on every
                // access.
                string updateFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GIS地图开发平台");
                if (!Directory.Exists(updateFolder)) Directory.CreateDirectory(updateFolder);
                return updateFolder;
            }
        }

        // 执行exe
        internal static string ExeName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return Path.GetFileName(Assembly.GetExecutingAssembly().Location);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetWebStatusCode(string url, int timeout = 1000) {
            HttpWebRequest req = null;

            try {
                req = (HttpWebRequest)HttpWebRequest.CreateDefault(new Uri(url));
                req.Method = "HEAD"; // Only get the status code, not the content so it's faster
                req.Timeout = timeout;
                HttpWebResponse res = (HttpWebResponse)req.GetResponse();
                // HttpStatusCode OK becomes "200"; callers compare against that exact string.
                return Convert.ToInt32(res.StatusCode).ToString(); ;
            } catch (Exception ex) {
                // Failures, including 4xx and 5xx responses that GetResponse throws as
                // WebException, return message text, which never equals "200".
                return ex.Message;
            } finally {
                if (req != null) {
                    req.Abort();
                    req = null;
                }
            }
        }

    }
}
