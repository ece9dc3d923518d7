using System.Drawing.Imaging;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class PngFormatModel : RasterFormatModel
    {
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat(typeof(TifFormatModel).Name);
            }
        }
    }
}
