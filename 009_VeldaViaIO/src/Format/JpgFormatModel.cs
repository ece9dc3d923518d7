/*
 * Raster model for ".jpg" files that reads through RasterReader, writes through a RasterWriter
 * given "JPEG", and converts to TifFormatModel by default.
 */
using VeldaVia.Coord;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class JpgFormatModel : RasterFormatModel
    {
        public JpgFormatModel() : base("JPEG", ".jpg", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("JPEG");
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
