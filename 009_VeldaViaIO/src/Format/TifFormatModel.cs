/*
 * Raster model for ".tif" writing through a RasterWriter given "GTiff"; it is its own default
 * output and also the default of the GIF, IMG, JPEG, PNG and TIFF models.
 */
using VeldaVia.Coord;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class TifFormatModel : RasterFormatModel
    {
        public TifFormatModel() : base("GeoTIFF", ".tif", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("GTiff");
        }

        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat(typeof(TifFormatModel).Name);
            }
        }
    }
}
