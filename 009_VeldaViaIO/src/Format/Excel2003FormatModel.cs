/*
 * Describes the XLS spreadsheet format, using an ExcelReader and an ExcelWriter built with true,
 * and converts to XLS by default. Its Write runs the base write, then removes any zero-length file
 * left at the target path, logs a warning and reports false.
 */
using System.Runtime.CompilerServices;
using System.IO;
namespace VeldaVia.IO.Format
{
    public class Excel2003FormatModel : FileFormatModel
    {
        public Excel2003FormatModel() : base("Microsoft Excel 2003", ".xls", false)
        {
            Reader = new ExcelReader();
            Writer = new ExcelWriter(true);
        }

        /// <summary>
        /// <![CDATA[默认输出格式：XLS（名称：Microsoft Excel 2003 (.xls)）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return FileFormatModel.GetFormat("XLS");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            bool result = base.Write(filePath, featureLayerCollection, coordTrans);
            // A zero-length file counts as no data written. It is deleted so that no empty
            // workbook remains, and the result becomes false even if the base write returned true.
            if (File.Exists(filePath))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                if (fileInfo.Length == 0)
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
