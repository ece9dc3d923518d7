using System.Data;
using System.Data.OleDb;

namespace VeldaVia.IO
{
    /// <summary>
    /// OleDb access to a personal geodatabase (.mdb) for GDBReader and GDBWriter. The connection string is
    /// shared: SetConnString points every later call at one file. OleDb and the Jet driver exist on Windows only.
    /// </summary>
    internal static class OleDbHelper
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string ConnString { get; private set; }

        /// <summary>
        /// 设置mdb文件的连接字符串
        /// </summary>
        public static void SetConnString(string filePath)
        {
            // The Jet 4.0 provider reads only .mdb files and loads only in a 32-bit process.
            ConnString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filePath;
        }

        private static OleDbCommand CreateCommand(OleDbConnection conn, CommandType cmdType, string cmdText, OleDbParameter[] cmdParams)
        {
            var cmd = new OleDbCommand(cmdText, conn) { CommandType = cmdType };
            if (cmdParams != null) cmd.Parameters.AddRange(cmdParams);
            return cmd;
        }

        /// <summary>
        /// The reader uses the connection, so the caller must keep it open until the reader is
        /// closed.
        /// </summary>
        public static OleDbDataReader ExecuteReader(OleDbConnection conn, CommandType cmdType, string cmdText, params OleDbParameter[] cmdParams)
        {
            return CreateCommand(conn, cmdType, cmdText, cmdParams).ExecuteReader();
        }

        public static object ExecuteScalar(OleDbConnection conn, CommandType cmdType, string cmdText, params OleDbParameter[] cmdParams)
        {
            return CreateCommand(conn, cmdType, cmdText, cmdParams).ExecuteScalar();
        }

        public static int ExecuteNonQuery(OleDbConnection conn, CommandType cmdType, string cmdText, params OleDbParameter[] cmdParams)
        {
            return CreateCommand(conn, cmdType, cmdText, cmdParams).ExecuteNonQuery();
        }

        /// <summary>
        /// 在新连接上执行语句
        /// </summary>
        public static int ExecuteNonQuery(string connString, CommandType cmdType, string cmdText, params OleDbParameter[] cmdParams)
        {
            // The connection closes when the using block ends, after the count is taken.
            using (var conn = new OleDbConnection(connString))
            {
                conn.Open();
                return ExecuteNonQuery(conn, cmdType, cmdText, cmdParams);
            }
        }

        public static DataTable FillDataTable(OleDbConnection conn, string sql)
        {
            var table = new DataTable();
            using (var adapter = new OleDbDataAdapter(sql, conn))
                adapter.Fill(table);
            return table;
        }

        public static DataTable FillDataTable(string connString, string sql)
        {
            // Fill opens a closed connection itself and closes it again, so no Open call is
            // needed.
            using (var conn = new OleDbConnection(connString))
                return FillDataTable(conn, sql);
        }

        /// <summary>
        /// 获取文件中的数据表（TABLE_NAME列）
        /// </summary>
        public static DataTable GetExcelTables(string connString)
        {
            using (var conn = new OleDbConnection(connString))
            {
                conn.Open();
                // The fourth restriction filters TABLE_TYPE to TABLE, which leaves out system
                // tables and views.
                return conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            }
        }

        /// <summary>
        /// 将数据表的新行批量写入同名表，成功返回true
        /// </summary>
        public static bool UpdateData(OleDbConnection conn, DataTable table, string tableName)
        {
            // Null input returns false without touching the database.
            if (table == null) return false;
            try
            {
                using (var adapter = new OleDbDataAdapter("select * from [" + tableName + "]", conn))
                using (var builder = new OleDbCommandBuilder(adapter) { QuotePrefix = "[", QuoteSuffix = "]" })
                {
                    adapter.Update(table);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
