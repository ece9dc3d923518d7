/*
 * Static helpers for the downloader client: installing companion components through ProgressWin
 * download dialogs, checking the user's device binding and VIP status, scheduling a machine
 * shutdown, and converting Geo coordinates to NetTopologySuite types. The install helpers make
 * sure their target directory exists, show a modal ProgressWin, and report success from the
 * dialog's IsCancelled flag alone. The VIP and device checks fetch the user through ClientCommon
 * and honour AppContext.IsRecharge. Some of them open a modal LoginForm as a side effect and block
 * until it closes.
 */
using GMap.NET.WindowsForms.Markers;
using log4net;
using VeldaVia.Client.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Timer = System.Timers.Timer;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 公共函数
    /// </summary>
    class Common
    {
        /// <summary>
        /// Runs a hidden cmd.exe, writes a shutdown command to its standard input, then waits for
        /// cmd.exe to exit before releasing the process handle.
        /// </summary>
        internal static void AutoCloseWindows()
        {
            var process = new Process
            {
                StartInfo =
                {
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            process.Start();
            // The -t 360 argument delays the shutdown by 360 seconds, which is six minutes.
            process.StandardInput.WriteLine("shutdown.exe -s -t 360");// 不带-c 将自动自动关机，带了会出现提示然后关机
            process.WaitForExit();

            process.Close();
        }

        /// <summary>
        /// 安装底图浏览组件
        /// </summary>
        /// <returns>返回处理结果成功返回true,失败返回false；</returns>
        internal static bool InstallMapBrowser(System.Windows.Forms.IWin32Window owner)
        {
            string dir = ClientContext.RaldeRixAppPath;
            // The directory is created first because it is handed to ProgressWin as the
            // destination.
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }
            var win = new GMapDownload.ProgressWin(ClientContext.GeoConverter_DownloadURL, "<file name>", dir)
            {
                Message = "目前由于题库信息比较多，时间会比较久，请稍等......" + "\n升级专家题库期间，请保持网络稳定，切勿关闭弹出界面或终止升级程序",
            };
            win.ShowDialog(owner);

            // Only IsCancelled is inspected, so any other outcome of the dialog counts as success.
            return !win.IsCancelled;
        }

        /// <summary>
        /// 安装三维底图浏览组件
        /// </summary>
        /// <returns>返回处理结果成功返回true,失败返回false；</returns>
        internal static bool InstallMap3DBrowser(System.Windows.Forms.IWin32Window owner)
        {
            // If the framework is missing and the user declines or cancels its install, the method
            // stops here.
            if (!ClientCommon.IsDotNet48Installed() && !InstallDotNet48(owner))
            {
                return false;
            }
            // This is checked again because a true result from InstallDotNet48 only means the
            // download dialog was not cancelled.
            if (!ClientCommon.IsDotNet48Installed())
            {
                MyMessageBox.ShowErrorMessage("未安装.net4.8，无法继续操作！");
                return false;
            }

            string dir = ClientContext.RaldeRixAppPath;
            if (!Directory.Exists(dir)) { Directory.CreateDirectory(dir); }
            var win = new GMapDownload.ProgressWin(ClientContext.Map3DBrowser_DownloadURL, "<file name>", dir)
            {
                Message = "本次升级仅需要几分钟，请稍等......" + "\n升级专家地图期间，请保持网络稳定，切勿关闭弹出界面或终止升级程序",
            };
            win.ShowDialog(owner);

            return !win.IsCancelled;
        }

        /// <summary>
        /// 安装DotNet48
        /// </summary>
        /// <returns>返回安装成功（true）或失败（false）。</returns>
        public static bool InstallDotNet48(System.Windows.Forms.IWin32Window owner)
        {
            // Only a Yes answer starts the download. No returns false without showing any dialog.
            if (MessageBox.Show("检测到未安装.net4.8环境，继续程序可能会无法使用，是否立即安装？", "提示", MessageBoxButtons.YesNo)
                == DialogResult.Yes)
            {
                //下载安装DotNet48
                var win = new GMapDownload.ProgressWin(ClientContext.NDP48_DownloadURL, "<file name>", null)
                {
                    Message = "目前由于软件包比较大，会比较久，请您耐心等待！"
                };
                win.ShowDialog(owner);

                return !win.IsCancelled;
            }
            return false;
        }

        /// <summary>
        /// 登录账号在使用MapDownloader过程中，已在其他机器登录
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        internal static bool IsLoginOnOtherDevice(UserModel user)
        {
            // A null user is treated as logged in elsewhere.
            if (user == null)
            {
                return true;
            }
            // A blank machine code means the account is not bound to a device, so it passes.
            if (string.IsNullOrWhiteSpace(user.MapDownloaderMachineCode))
            {
                return false;
            }
            // On a mismatch the user is told, re-logs in through a modal form, and ClientCommon
            // then gives the final answer for the state after that login.
            if (user.MapDownloaderMachineCode != MachineInfo.MachineCode)
            {
                MessageBox.Show("您的账号在另一台设备登录，请重新登录！", ClientCommon.GetSoftCnName(ProductName.Geo_EasyGISUnion_DD));
                LoginForm loginForm = new LoginForm();
                loginForm.ShowDialog();
                return ClientCommon.IsLoginOnOtherDevice(ProductName.Geo_EasyGISUnion_DD);
            }
            return false;
        }

        /// <summary>
        /// 检验是否为合法的VIP
        /// </summary>
        /// <returns></returns>
        internal static bool IsValideVIP()
        {
            // The check short-circuits, so when IsRecharge is false GetUser is never called.
            return !AppContext.IsRecharge || IsValideVIP(ClientCommon.GetUser());
        }

        /// <summary>
        /// 检验是否为合法的VIP
        /// </summary>
        /// <returns></returns>
        internal static bool IsValideVIP(UserModel user)
        {
            if (AppContext.IsRecharge)
            {
                if (user != null)
                {
                    // An account with no expiry date is not a VIP.
                    if (user.MapDownloaderVIPExpireDate == null)
                    {
                        return false;
                    }
                    // Server time is preferred and the local clock is the fallback, so without a
                    // server the result depends on the machine's clock.
                    var timeNow = ClientCommon.GetServerTime();
                    if (!timeNow.HasValue)
                    {
                        timeNow = DateTime.Now;
                    }
                    // Only the date parts are compared, so an expiry equal to today's date still
                    // passes; it fails from the next day on.
                    if (user.MapDownloaderVIPExpireDate.Value.Date < timeNow.Value.Date)  //如果VIP没过期则是合法的
                    {
                        return false;
                    }
                    return true;
                }
                else
                {
                    // With no user, the login form is shown but false is returned whatever its
                    // outcome, so callers must check again.
                    var login = new LoginForm();
                    login.ShowDialog();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 是否为永久VIP
        /// </summary>
        /// <returns></returns>
        internal static bool IsPermanentVIP()
        {
            return IsPermanentVIP(ClientCommon.GetUser(ProductName.Geo_EasyGISUnion_DD, AppContext.VersionInfo));
        }

        /// <summary>
        /// 是否为永久VIP
        /// </summary>
        /// <returns></returns>
        internal static bool IsPermanentVIP(UserModel user)
        {
            if (user == null)
            {
                return false;
            }
            if (user.MapDownloaderVIPExpireDate == null)
            {
                return false;
            }

            // The comparison is strictly greater, so an expiry falling on exactly that first day
            // is not permanent.
            return user.MapDownloaderVIPExpireDate.Value.Date > new DateTime(2100, 1, 1);  //到期日在2100年之后视为永久VIP
        }


        private static NetTopologySuite.Geometries.LinearRing GeoLinearRing2NTSLinearRing(Geo.Geometries.LinearRing linearRing)
        {
            // The ring is built from the converted coordinate array in the same order.
            return new NetTopologySuite.Geometries.LinearRing(GeoCoordinates2NTSCoordinates(linearRing.Coordinates));
        }

        private static NetTopologySuite.Geometries.Coordinate[] GeoCoordinates2NTSCoordinates(Geo.CoordinateSequence coordinates)
        {
            List<NetTopologySuite.Geometries.Coordinate> list = new List<NetTopologySuite.Geometries.Coordinate>();
            foreach (Geo.Coordinate coordinate in coordinates)
            {
                // Longitude becomes X and Latitude becomes Y; only these two values are carried
                // over.
                list.Add(new NetTopologySuite.Geometries.Coordinate(coordinate.Longitude, coordinate.Latitude));
            }

            return list.ToArray();
        }

        private static NetTopologySuite.Geometries.Coordinate GeoCoord2NTSCoord(Geo.Coordinate coordinate)
        {
            return new NetTopologySuite.Geometries.Coordinate(coordinate.Longitude, coordinate.Latitude);
        }

    }

}
