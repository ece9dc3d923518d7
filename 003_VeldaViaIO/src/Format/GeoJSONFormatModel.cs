/*
 * Declares the plain GeoJSON file format model, whose default output format comes from
 * FileFormatModel.GetFormat with Constants.GEOJSON. The extended height variant uses its own key.
 */
using VeldaVia.IO.Base;
using VeldaVia.IO.IO.Reader;
using VeldaVia.IO.IO.Toolset.FeatureEntity;
using VeldaVia.IO.IO.Toolset.FeatureEntity.Style;
using VeldaVia.IO.IO.Toolset.Geolocation;
using VeldaVia.IO.IO.Toolset.Geolocation.Coords;
using VeldaVia.IO.IO.Writer;
using NetTopologySuite.IO;
using System.Runtime.CompilerServices;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Drawing;
using VeldaVia.IO.IO.Toolset.Geolocation.Mercators;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// GeoJSONファイルのモデル
    /// </summary>
    public class GeoJSONFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Evaluated on every access; the property stores nothing.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.GEOJSON); }
        }
    }
}
