/*
 * Describes the DXF drawing format as a single-file CADFormatModel whose CadReader and CadWriter
 * are built with true, unlike the DWG model's false. It converts to DXF by default.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[矢量数据文件格式：DXF（名称：AutoCAD DXF）]]>
    /// </summary>
    public class DXFFormatModel : CADFormatModel
    {
        public DXFFormatModel() : base("AutoCAD DXF", ".dxf", true)
        {
            Reader = new CadReader(true);
            Writer = new CadWriter(true);
        }

        /// <summary>
        /// <![CDATA[默认输出格式：DXF（名称：AutoCAD DXF）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("DXF");
            }
        }
    }
}
