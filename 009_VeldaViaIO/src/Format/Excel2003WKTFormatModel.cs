/*
 * Describes an XLS output that carries geometry alongside attributes through an ExcelWKTWriter
 * built with true. No Reader is assigned in its constructor, and its default output is this same
 * XLS+GEOMETRY format.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[矢量数据文件格式：XLS+GEOMETRY（名称：Microsoft Excel 2003 + GEOMETRY(.xls)）]]>
    /// </summary>
    public class Excel2003WKTFormatModel : FileFormatModel
    {
        public Excel2003WKTFormatModel() : base("Microsoft Excel 2003 + GEOMETRY", ".xls", false)
        {
            Writer = new ExcelWKTWriter(true);
        }

        /// <summary>
        /// <![CDATA[默认输出格式：XLS+GEOMETRY（名称：Microsoft Excel 2003 + GEOMETRY(.xls)）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("XLS+GEOMETRY");
            }
        }

        /// <summary>
        /// <![CDATA[储]]>
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            // The base write runs first and the file is checked only afterwards, so a write that
            // leaves no file at all keeps the base result.
            bool result = base.Write(filePath, featureLayerCollection, coordTrans);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                // A zero-length file is deleted, a warning is added to the write logs, and false
                // is returned whatever the base write reported.
                if (fileInfo.Length == 0L)
                {
                    System.IO.File.Delete(filePath);
                    base.WriteLogs.AddLog("{fBȂj", LogLevel.Warning);
                    result = false;
                }
            }
            return result;
        }
    }
}
