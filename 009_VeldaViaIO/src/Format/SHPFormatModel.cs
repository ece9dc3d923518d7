/*
 * Shapefile format model built on ShapefileReader and ShapefileWriter, not marked as a single
 * file. It names itself as its own default output format, the same target the GDB, GPX, GeoJSON,
 * KML, KMZ, text and TopoJSON models use.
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
    public class SHPFormatModel : FileFormatModel
    {
        public SHPFormatModel() : base("ESRI Shapefile", ".shp", false)
        {
            Reader = new ShapefileReader();
            Writer = new ShapefileWriter();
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
