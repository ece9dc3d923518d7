/*
 * Declares a TIFF raster model whose default output format is resolved through Constants.TIFF, a
 * key separate from the Constants.TIF used by TifFormatModel.
 */
using VeldaVia.IO.Base;
using OSGeo.GDAL;
using System.Runtime.CompilerServices;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// TIFFファイルのモデル
    /// </summary>
    public partial class TiffFormatModel : RasterFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.TIFF); }
        }
    }
}
