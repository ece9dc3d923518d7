/*
 * Declares the TXT file format model. Its default output format is whatever
 * FileFormatModel.GetFormat returns for Constants.TXT.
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
    /// TXTファイルのモデル
    /// </summary>
    public class TXTFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Resolved on every read.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.TXT); }
        }
    }
}
