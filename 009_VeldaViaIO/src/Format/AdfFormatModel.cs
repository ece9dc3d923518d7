/*
 * Declares two raster format entries. Each plugs in a RasterReader and names GTiff as its default
 * conversion target. The ADF entry sets only a reader, while the BMP entry also gets a
 * RasterWriter bound to the BMP driver name.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[栅格数据文件格式：ADF（名称：Arc/Info Binary Grid）]]>
    /// </summary>
    public class AdfFormatModel : RasterFormatModel
    {
        public AdfFormatModel() : base("Arc/Info Binary Grid", ".adf", true, true, false)
        {
            // No Writer is assigned here, so this type offers ADF reading but no writer of its
            // own.
            Reader = new RasterReader();
        }

        /// <summary>
        /// <![CDATA[默认输出格式：GTiff（名称：GeoTIFF）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("GTiff");
            }
        }
    }

    /// <summary>
    /// 栅格数据文件格式：BMP
    /// </summary>
    public class BmpFormatModel : RasterFormatModel
    {
        public BmpFormatModel() : base("BMP", ".bmp", true)
        {
            Reader = new RasterReader();
            Writer = new RasterWriter("BMP");
        }

        /// <summary>
        /// <![CDATA[默认输出格式：GTiff（名称：GeoTIFF）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("GTiff");
            }
        }
    }
}
