using System;
using System.Windows.Forms;
using VeldaVia.Client.Common;

namespace GMapDownload
{
    /// <summary>
    /// 公共函数（与主程序的 Common 相同，经 ClientCommon 访问服务）
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// 检验是否为合法的VIP：不需充值时总是合法，否则需登录且会员未到期
        /// </summary>
        internal static bool IsValideVIP()
        {
            if (!AppContext.IsRecharge)
            {
                return true;
            }
            UserModel user = ClientCommon.GetUser();
            if (user == null || user.MapDownloaderVIPExpireDate == null)
            {
                return false;
            }
            // Server time is preferred, and local time is used only when the server gives none.
            // Only the dates are compared, so the expiry day itself still counts as valid.
            DateTime timeNow = ClientCommon.GetServerTime() ?? DateTime.Now;
            return user.MapDownloaderVIPExpireDate.Value.Date >= timeNow.Date;
        }

        /// <summary>
        /// 是否为永久VIP（到期日在2100年之后）
        /// </summary>
        internal static bool IsPermanentVIP()
        {
            UserModel user = ClientCommon.GetUser();
            // Unlike IsValideVIP, this ignores IsRecharge and needs no server time.
            return user != null && user.MapDownloaderVIPExpireDate != null && user.MapDownloaderVIPExpireDate.Value.Date > new DateTime(2100, 1, 1);
        }

        /// <summary>
        /// 下载安装 Microsoft Access Database Engine（输出 GDB 需要）
        /// </summary>
        /// <returns>安装窗口未取消时返回true</returns>
        internal static bool InstallACE(IWin32Window owner)
        {
            if (MessageBox.Show(owner, "当前计算机未安装Microsoft Access Database Engine运行库，是否立即下载安装?", "下载提示", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return false;
            }
            // The installer build follows the bitness of the operating system, not of this
            // process.
            string downloadUrl = ClientCommon.Is64BitOperatingSystem() ? ClientContext.ACE_x64_DownloadURL : ClientContext.ACE_x86_DownloadURL;
            var win = new ProgressWin(downloadUrl)
            {
                Message = "正在下载 Microsoft Access Database Engine运行库......"
            };
            win.ShowDialog(owner);
            // True means only that the window was not cancelled. Whether the engine is installed
            // is not checked here.
            return !win.IsCancelled;
        }
    }
}
