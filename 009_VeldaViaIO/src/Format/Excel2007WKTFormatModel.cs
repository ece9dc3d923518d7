/*
 * Describes XLSX output that carries geometry through a default-constructed ExcelWKTWriter. No
 * Reader is assigned in its constructor, and XLSX+GEOMETRY is its default output. Write delegates
 * to the base write and then discards an empty result file.
 */
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// <![CDATA[矢量数据文件格式：XLSX+GEOMETRY（名称：Microsoft Office Excel + GEOMETRY (.xlsx)）]]>
    /// </summary>
    public class Excel2007WKTFormatModel : FileFormatModel
    {
        public Excel2007WKTFormatModel() : base("Microsoft Office Excel + GEOMETRY", ".xlsx", false)
        {
            // Unlike the XLS geometry model, this writer is built without the true argument.
            Writer = new ExcelWKTWriter();
        }

        /// <summary>
        /// <![CDATA[默认输出格式：XLSX+GEOMETRY（名称：Microsoft Office Excel + GEOMETRY (.xlsx)）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("XLSX+GEOMETRY");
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
            bool result = base.Write(filePath, featureLayerCollection, coordTrans);
            if (System.IO.File.Exists(filePath))
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                // An existing file of 0 bytes is deleted and logged as a warning, which turns the
                // result into false. A non-empty or absent file leaves the base result as it was.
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
