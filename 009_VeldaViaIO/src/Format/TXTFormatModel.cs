/*
 * Text format model on TextReader and TextWriter, with the writer built with false as in the
 * ".json" GeoJSON model; not single-file, and it converts to the shapefile model by default.
 */
using System.Data.Common;
using NetTopologySuite;
using NetTopologySuite.Features;
using VeldaVia.Coord;
using NetTopologySuite.Geometries;
using WW.Cad.Model.Entities;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class TXTFormatModel : FileFormatModel
    {
        public TXTFormatModel() : base("TXT", ".txt", false)
            {
                Reader = new TextReader();
                Writer = new TextWriter(false);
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
