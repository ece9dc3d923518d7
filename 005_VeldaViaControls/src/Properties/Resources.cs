// The control's Properties.Resources: the images of the map-type button. The art is not in the
// source, so each image is a blank placeholder.
using System.Drawing;

namespace VeldaVia.Controls.Properties
{
    internal static class Resources
    {
        /// <summary>
        /// 电子地图按钮图（空白占位图）
        /// </summary>
        internal static Bitmap ditu => new Bitmap(32, 32);

        /// <summary>
        /// 卫星地图按钮图（空白占位图）
        /// </summary>
        internal static Bitmap weixing => new Bitmap(32, 32);
    }
}
