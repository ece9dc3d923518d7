/*
 * Raster model for ".gif" files that reads through RasterReader, writes through a RasterWriter
 * given "GIF", and defaults conversion output to TifFormatModel.
 */
using VeldaVia.Coord;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class GifFormatModel : RasterFormatModel
    {
        public GifFormatModel() : base("GIF", ".gif", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("GIF");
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
