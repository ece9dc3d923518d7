using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace VeldaVia.IO
{
    /// <summary>
    /// Excel表格读写（NPOI）：.xls 为 Excel 2003 格式，其它扩展名为 Excel 2007 格式
    /// </summary>
    public class ExcelHelper : IDisposable
    {
        private readonly string fileName;
        /// <summary>
        /// Holds the stream of the last read or write, which stays open until Dispose.
        /// </summary>
        private FileStream fs;

        public ExcelHelper(string fileName)
        {
            this.fileName = fileName;
        }

        private bool IsExcel2003
        {
            // Only .xls selects HSSF. .xlsx, any other extension, or none selects XSSF.
            get { return Path.GetExtension(fileName).Equals(".xls", StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>
        /// 将DataTable写入工作表，覆盖原文件
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="sheetName">工作表名称</param>
        /// <param name="isColumnWritten">是否在首行写列名</param>
        /// <returns>写入的数据行数</returns>
        public int DataTableToExcel(DataTable data, string sheetName, bool isColumnWritten)
        {
            IWorkbook workbook = IsExcel2003 ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(string.IsNullOrEmpty(sheetName) ? "Sheet1" : sheetName);
            int rowIndex = 0;
            if (isColumnWritten)
            {
                IRow header = sheet.CreateRow(rowIndex++);
                for (int j = 0; j < data.Columns.Count; j++)
                    header.CreateCell(j).SetCellValue(data.Columns[j].ColumnName);
            }
            foreach (DataRow dataRow in data.Rows)
            {
                IRow row = sheet.CreateRow(rowIndex++);
                for (int j = 0; j < data.Columns.Count; j++)
                {
                    object value = dataRow[j];
                    // Null and DBNull create no cell, so such values read back as missing cells.
                    if (value == null || value is DBNull) continue;
                    ICell cell = row.CreateCell(j);
                    if (value is bool) cell.SetCellValue((bool)value);
                    else if (value is DateTime) cell.SetCellValue((DateTime)value);
                    else if (value is string || value is char) cell.SetCellValue(value.ToString());
                    else if (value is IConvertible) cell.SetCellValue(Convert.ToDouble(value));
                    else cell.SetCellValue(value.ToString());
                }
            }
            fs = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            workbook.Write(fs, false);
            return data.Rows.Count;
        }

        /// <summary>
        /// 读取工作表为DataTable，单元格取其显示文本
        /// </summary>
        /// <param name="sheetName">工作表名称，为空时读取第一个工作表</param>
        /// <param name="isFirstRowColumn">首行是否为列名，为空时是</param>
        public DataTable ExcelToDataTable(string sheetName = null, bool? isFirstRowColumn = null)
        {
            bool firstRowColumn = isFirstRowColumn ?? true;
            // The file stays locked for reading until Dispose, even after the table is returned.
            fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            IWorkbook workbook = WorkbookFactory.Create(fs);
            // A named sheet that does not exist falls back to the first sheet instead of failing.
            ISheet sheet = sheetName == null ? workbook.GetSheetAt(0) : workbook.GetSheet(sheetName) ?? workbook.GetSheetAt(0);
            var data = new DataTable(sheet.SheetName);
            IRow first = sheet.GetRow(sheet.FirstRowNum);
            if (first == null) return data;
            var formatter = new DataFormatter();
            // LastCellNum is one past the last cell index of the first row, so it sets the column
            // count. Cells further right in later rows are dropped.
            int columnCount = first.LastCellNum;
            for (int j = 0; j < columnCount; j++)
            {
                string name = firstRowColumn ? formatter.FormatCellValue(first.GetCell(j)) : null;
                // Blank or repeated header names are named by position. For example, a second
                // "Name" in column 3 becomes Column3.
                data.Columns.Add(string.IsNullOrEmpty(name) || data.Columns.Contains(name) ? "Column" + (j + 1) : name);
            }
            for (int i = firstRowColumn ? sheet.FirstRowNum + 1 : sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row == null) continue;
                DataRow dataRow = data.NewRow();
                for (int j = 0; j < columnCount; j++)
                {
                    ICell cell = row.GetCell(j);
                    // Plain numbers bypass the display format and use double.ToString in the
                    // current culture, so a cell shown as 50% reads as 0.5.
                    if (cell != null) dataRow[j] = cell.CellType == CellType.Numeric && !DateUtil.IsCellDateFormatted(cell)
                        ? cell.NumericCellValue.ToString() : formatter.FormatCellValue(cell);
                }
                // Empty rows still add a row of DBNull values. Only rows missing from the sheet
                // are skipped.
                data.Rows.Add(dataRow);
            }
            return data;
        }

        public void Dispose()
        {
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }
        }
    }
}
