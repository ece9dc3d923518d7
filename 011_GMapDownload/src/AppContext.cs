namespace GMapDownload
{
    /// <summary>
    /// 下载对话框的上下文（与主程序的 AppContext 相同）
    /// </summary>
    internal static class AppContext
    {
        internal static bool IsRecharge = true;  //是否启用了充值认证
    }
}
