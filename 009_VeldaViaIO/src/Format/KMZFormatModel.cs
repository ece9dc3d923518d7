/*
 * KMZ format model for ".kmz" that reuses KmlReader and KmlWriter, each constructed with true
 * where the KML model passes nothing; it is single-file and converts to the shapefile model by
 * default.
 */
using VeldaVia.Coord;
using System.Data.Common;
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using System.IO.Compression;
using NetTopologySuite.Geometries;
using WW.Cad.Model.Entities;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class KMZFormatModel : FileFormatModel
    {
        public KMZFormatModel() : base("KMZ", ".kmz", true)
        {
            Reader = new KmlReader(true);
            Writer = new KmlWriter(true);
        }

        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat(typeof(SHPFormatModel).Name);
            }
        }
    }
}
