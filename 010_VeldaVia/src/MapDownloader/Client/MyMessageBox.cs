using System.Windows.Forms;

namespace VeldaVia.MapDownloader.Client
{
    /// <summary>
    /// 消息框
    /// </summary>
    static class MyMessageBox
    {
        /// <summary>
        /// 显示错误信息
        /// </summary>
        internal static void ShowErrorMessage(string message)
        {
            // The box has no owner window, an error icon and only an OK button.
            MessageBox.Show(message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
