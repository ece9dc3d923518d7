/*
 * Declares the KMZ file format model. Its only member returns the GetFormat result for
 * Constants.KMZ as the default output format, a key separate from the Constants.KML used by
 * KMLFormatModel.
 */
using VeldaVia.IO.Base;
using VeldaVia.IO.IO.Reader;

using VeldaVia.IO.IO.Toolset.FeatureEntity.Style;
using VeldaVia.IO.IO.Toolset.Geolocation;
using VeldaVia.IO.IO.Writer;
using NetTopologySuite.IO;
using System.Runtime.CompilerServices;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Drawing;
using VeldaVia.IO.IO.Toolset.Geolocation.Coords;
using VeldaVia.IO.IO.Toolset.Geolocation.Mercators;
using VeldaVia.IO.IO.Toolset.FeatureEntity;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// KMZファイルのモデル
    /// </summary>
    public class KMZFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Looked up again on every read.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.KMZ); }
        }
    }
}
