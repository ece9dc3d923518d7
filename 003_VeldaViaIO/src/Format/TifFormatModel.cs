/*
 * Declares a TIFF raster model keyed by Constants.TIF. The separate TiffFormatModel uses
 * Constants.TIFF, so the two resolve their default output independently.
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
    public partial class TifFormatModel : RasterFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.TIF); }
        }
    }
}
