/*
 * KML format model for ".kml" using KmlReader and KmlWriter built with their parameterless
 * constructors, marked as a single file, with the shapefile model as its default output.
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
    public class KMLFormatModel : FileFormatModel
    {
        public KMLFormatModel() : base("KML", ".kml", true)
        {
            Reader = new KmlReader();
            Writer = new KmlWriter();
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
