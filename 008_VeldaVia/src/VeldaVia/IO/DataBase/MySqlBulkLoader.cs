using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// MySQL 批量插入: the DataTable's rows go to the table of its TableName through LOAD DATA LOCAL
    /// INFILE (MySql.Data's MySqlBulkLoader), from a tab-separated temporary file.
    /// </summary>
    internal static class MySqlBulkLoader
    {
        /// <summary>
        /// Gives the number of rows loaded.
        /// </summary>
        internal static int Load(string connectionString, DataTable table)
        {
            // GetTempFileName creates the file, and finally deletes it even when writing or
            // loading fails.
            string path = Path.GetTempFileName();
            try
            {
                // UTF-8 without a BOM, so the first field is not prefixed by BOM bytes.
                using (StreamWriter writer = new StreamWriter(path, false, new UTF8Encoding(false)))
                {
                    foreach (DataRow row in table.Rows)
                        writer.Write(string.Join("\t", row.ItemArray.Select(FormatField)) + "\n");
                }
                // LOCAL INFILE must be allowed on the client side, and user variables are needed
                // for the @b columns.
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString) { AllowLoadLocalInfile = true, AllowUserVariables = true };
                using (MySqlConnection connection = new MySqlConnection(builder.ConnectionString))
                {
                    MySql.Data.MySqlClient.MySqlBulkLoader loader = new MySql.Data.MySqlClient.MySqlBulkLoader(connection)
                    {
                        TableName = "`" + table.TableName.Replace("`", "``") + "`",
                        FileName = path,
                        Local = true,
                        CharacterSet = "utf8mb4",
                        FieldTerminator = "\t",
                        LineTerminator = "\n",
                        EscapeCharacter = '\\'
                    };
                    foreach (DataColumn column in table.Columns)
                    {
                        string name = "`" + column.ColumnName.Replace("`", "``") + "`";
                        // Binary values are written as hex text and turned back into bytes on load.
                        if (column.DataType == typeof(byte[]))
                        {
                            // Column 3 reads into @b3, then UNHEX turns text like "0AFF" back into
                            // two bytes.
                            loader.Columns.Add("@b" + column.Ordinal);
                            loader.Expressions.Add(name + " = UNHEX(@b" + column.Ordinal + ")");
                        }
                        else
                            loader.Columns.Add(name);
                    }
                    // Returns the row count reported by the load.
                    return loader.Load();
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// NULL is \N; backslash, tab and line breaks are escaped.
        /// </summary>
        private static string FormatField(object value)
        {
            // \N is LOAD DATA's NULL marker when backslash is the escape character.
            if (value == null || value == DBNull.Value)
                return "\\N";
            string text;
            // Second precision only: fractions of a second are dropped.
            if (value is DateTime)
                text = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            else if (value is bool)
                text = (bool)value ? "1" : "0";
            else if (value is byte[])
                text = BitConverter.ToString((byte[])value).Replace("-", string.Empty);
            else
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            // Backslash is escaped first so the escapes added after it are not doubled; a tab
            // inside a value becomes the two characters \t.
            return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }
}
