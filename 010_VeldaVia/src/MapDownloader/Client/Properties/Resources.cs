// The program's Properties.Resources: the picture beside the recharge QR code. The art is not in the
// source, so it is a blank placeholder.
using System.Drawing;

namespace VeldaVia.MapDownloader.Client.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// 微信支付图（空白占位图）
        /// </summary>
        internal static Bitmap wechat => new Bitmap(32, 32);
    }
}
