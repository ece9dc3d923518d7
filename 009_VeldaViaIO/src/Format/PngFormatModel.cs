/*
 * Raster model for ".png" files that reads through RasterReader, writes through a RasterWriter
 * given "PNG", and converts to TifFormatModel by default.
 */
using System.Drawing.Imaging;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class PngFormatModel : RasterFormatModel
    {
        public PngFormatModel() : base("PNG", ".png", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("PNG");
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
