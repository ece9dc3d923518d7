/*
 * Describes the XLSX spreadsheet format, using an ExcelReader and a default-constructed
 * ExcelWriter, and converts to XLSX by default. Its Write checks the output afterwards in the same
 * way as the XLS model.
 */
using System.Runtime.CompilerServices;
using System.IO;
namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 矢量数据文件格式：XLSX
    /// </summary>
    public class Excel2007FormatModel : FileFormatModel
    {
        public Excel2007FormatModel() : base("Microsoft Office Excel", ".xlsx", false)
        {
            Reader = new ExcelReader();
            Writer = new ExcelWriter();
        }

        /// <summary>
        /// <![CDATA[默认输出格式：XLSX（名称：Microsoft Office Excel (.xlsx)）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            get
            {
                return FileFormatModel.GetFormat("XLSX");
            }
        }

        /// <summary>
        /// 写入
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        /// <param name="coordTrans"></param>
        /// <returns></returns>
        public override bool Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            // The result of the base write is kept unless the check below finds an empty file.
            bool result = base.Write(filePath, featureLayerCollection, coordTrans);
            if (File.Exists(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                // Example: if the writer created the file but wrote 0 bytes, the file is removed,
                // the warning is added to WriteLogs and false is returned. A missing file, or any
                // non-zero length, leaves the base result unchanged.
                if (fileInfo.Length == 0L)
                {
                    File.Delete(filePath);
                    WriteLogs.AddLog("空数据：", LogLevel.Warning);
                    result = false;
                }
            }
            return result;
        }
    }
}
