/*
 * Declares the GIF model as a raster format. It inherits the GDAL read and write methods of
 * RasterFormatModel and defaults its output to the Constants.GIF format.
 */
using VeldaVia.IO.Base;
using OSGeo.GDAL;
using System.Runtime.CompilerServices;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// GIFファイルのモデル
    /// </summary>
    public partial class GifFormatModel : RasterFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.GIF); }
        }
    }
}
