/*
 * Describes the CSV vector format: flagged as not single-file, read by a TextReader, written by a
 * TextWriter built with true, and converting to CSV itself by default.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[矢量数据文件格式：CSV（名称：Comma Separated Value (.csv)）]]>
    /// </summary>
    public class CSVFormatModel : FileFormatModel
    {
        public CSVFormatModel() : base("CSV", ".csv", false)
            {
                Reader = new TextReader();
                Writer = new TextWriter(true);
            }

        /// <summary>
        /// <![CDATA[默认输出格式：CSV（名称：Comma Separated Value (.csv)）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("CSV");
            }
        }
    }
}
