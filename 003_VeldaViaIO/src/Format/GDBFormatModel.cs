/*
 * Declares the GDB file format model. Its one member reports, as the default output format,
 * whatever FileFormatModel.GetFormat returns for Constants.GIS_DB.
 */
using VeldaVia.IO.Base;
using NetTopologySuite.IO;
using OSGeo.GDAL;
using System.Runtime.CompilerServices;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Layouts;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Texts;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// GDBファイルのモデル
    /// </summary>
    public class GDBFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Looked up on every read; nothing is cached in this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.GIS_DB); }
        }
    }
}
