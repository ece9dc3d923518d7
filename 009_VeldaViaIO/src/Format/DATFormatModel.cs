/*
 * Describes the DAT vector format, flagged as not single-file. It pairs a DatReader with a
 * DatWriter and names DAT itself as the default output, so conversions stay in this format unless
 * told otherwise.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[矢量数据文件格式：DAT（名称：MapInfo File）]]>
    /// </summary>
    public class DATFormatModel : FileFormatModel
    {
        public DATFormatModel() : base("DAT", ".dat", false)
            {
                Reader = new DatReader();
                Writer = new DatWriter();
            }

        /// <summary>
        /// <![CDATA[默认输出格式：DAT（名称：MapInfo File）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("DAT");
            }
        }
    }
}
