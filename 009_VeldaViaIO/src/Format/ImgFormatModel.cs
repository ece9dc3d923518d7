/*
 * Raster model for ".img" files that reads through RasterReader, writes through a RasterWriter
 * given "HFA", and converts to TifFormatModel by default.
 */
using VeldaVia.Coord;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class ImgFormatModel : RasterFormatModel
    {
        public ImgFormatModel() : base("Erdas Imagine", ".img", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("HFA");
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
