/*
 * Declares the GeoJSON model for the extended height coordinate variant. It differs from the plain
 * GeoJSON model only in its default output key, which is Constants.GEOJSON_EXT rather than
 * Constants.GEOJSON.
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
    /// GeoJSONファイル（拡張高度座標系）のモデル
    /// </summary>
    public class GeoJSONExtFormatModel : FileFormatModel
    {
        /// <summary>
        /// 既定の出力フォーマット
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            // Fetched from GetFormat on every access.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return FileFormatModel.GetFormat(Constants.GEOJSON_EXT); }
        }
    }
}
