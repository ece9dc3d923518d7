/*
 * Describes the DWG drawing format as a single-file CADFormatModel whose CadReader and CadWriter
 * are built with false, the setting the DXF model passes as true. Its default output is DWG.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 矢量文件格式：AutoCAD DWG
    /// </summary>
    public class DWGFormatModel : CADFormatModel
    {
        public DWGFormatModel() : base("AutoCAD DWG", ".dwg", true)
        {
            Reader = new CadReader(false);
            Writer = new CadWriter(false);
        }

        /// <summary>
        /// <![CDATA[默认输出格式：DWG（名称：AutoCAD DWG）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("DWG");
            }
        }
    }
}
