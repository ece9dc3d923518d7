/*
 * Declares the GPX file format model. Its default output format is the model that
 * FileFormatModel.GetFormat yields for the Constants.GPX key.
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
    /// GPXファイルのモデル
    /// </summary>
    public class GPXFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Resolved anew on each read, so no reference is held here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.GPX); }
        }
    }
}
