/*
 * Declares the shapefile format model. Its default output format is the GetFormat result for
 * Constants.SHP.
 */
using VeldaVia.IO.Base;
using NetTopologySuite.IO;
using System.Runtime.CompilerServices;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Layouts;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Texts;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// SHPファイルのモデル
    /// </summary>
    public class SHPFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Not cached; each read calls GetFormat.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.SHP); }
        }
    }
}
