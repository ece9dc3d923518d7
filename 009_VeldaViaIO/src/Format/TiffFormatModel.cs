/*
 * Raster model for ".tiff" that shares the "GTiff" writer argument with TifFormatModel, differing
 * only in display name and extension, and converts to the ".tif" model by default.
 */
using VeldaVia.Coord;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class TiffFormatModel : RasterFormatModel
    {
        public TiffFormatModel() : base("TIFF", ".tiff", true)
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
