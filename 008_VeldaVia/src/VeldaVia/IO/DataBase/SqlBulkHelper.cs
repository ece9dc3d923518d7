using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// SQL Server 批量更新: the rows are bulk-copied into a temporary copy of the table, then every row
    /// of the table with the same key takes their values.
    /// </summary>
    public static class SqlBulkHelper
    {
        /// <summary>
        /// columnNames null updates every column of the DataTable but the key.
        /// </summary>
        public static void BatchUpdate(SqlConnection connection, DataTable table, string keyColumnName, string tableName, SqlTransaction transaction, string[] columnNames)
        {
            string[] columns = columnNames ?? table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).Where(c => c != keyColumnName).ToArray();
            string tempName = "#" + tableName + "_update";
            using (SqlCommand command = new SqlCommand("SELECT * INTO [" + tempName + "] FROM [" + tableName + "] WHERE 1 = 0", connection, transaction))
                command.ExecuteNonQuery();
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connection, SqlBulkCopyOptions.KeepIdentity, transaction))
            {
                bulkCopy.DestinationTableName = tempName;
                bulkCopy.BulkCopyTimeout = 0;
                foreach (DataColumn column in table.Columns)
                    bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                bulkCopy.WriteToServer(table);
            }
            string sets = string.Join(", ", columns.Select(c => "t.[" + c + "] = s.[" + c + "]"));
            string update = "UPDATE t SET " + sets + " FROM [" + tableName + "] t INNER JOIN [" + tempName + "] s ON t.[" + keyColumnName + "] = s.[" + keyColumnName + "]; DROP TABLE [" + tempName + "]";
            using (SqlCommand command = new SqlCommand(update, connection, transaction))
                command.ExecuteNonQuery();
        }
    }
}
