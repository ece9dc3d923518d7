/*
 * Declares the PNG model as a raster format. Its default output is the format GetFormat returns
 * for Constants.PNG, and its I/O comes from RasterFormatModel.
 */
using VeldaVia.IO.Base;
using OSGeo.GDAL;
using System.Runtime.CompilerServices;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// PNGファイルのモデル
    /// </summary>
    public partial class PngFormatModel : RasterFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.PNG); }
        }
    }
}
