/*
 * Wraps OLE DB access in static methods that open a new connection per call and mostly report
 * failure through return values and an out errorMessage instead of exceptions. The shared
 * ConnectionString is the default: methods with a connection-string argument fall back to it when
 * that argument is null or empty, and SetDataSource, SetInitialCatalog and SetConnectionParameters
 * overwrite it. SelectTableData, GetTableNames and GetTableSchema call SetDataSource first, so
 * they also change the default for every later call. FillDataTable is the query path beneath
 * ExecuteScalar, CountRecords, SelectTableData and GetTableNames.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace OleDbAccess
{
    /// <summary>
    /// ConnectionString starts empty, so a call made before any setter runs and without its own
    /// string fails when it opens the connection.
    /// </summary>
    class OleDbHelper
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public static string ConnectionString { get; set; } = "";

        /// <summary>
        /// 设置数据源连接字符串
        /// </summary>
        public static void SetDataSource(string password)
        {
            string connStr = "" + @"Provider=msdaora.1;Password=" + password + @";User ID=spatial;Data Source=orcl;Persist Security Info = true";
            ConnectionString = connStr;
        }

        /// <summary>
        /// 私有云Orcl连接字符串
        /// </summary>
        public static void SetInitialCatalog(string password)
        {
            // Same pattern as SetDataSource with a different provider, user and data source;
            // whichever setter ran last decides the default.
            string connStr = "" + @"Provider=OraOLEDB.Oracle;Password=" + password + @";User ID=CORE;Data Source=gisdb.example;Persist Security Info = true";
            ConnectionString = connStr;
        }

        /// <summary>
        /// 存储文件连接字符
        /// </summary>
        public static void SetConnectionParameters(string shppath, string password)
        {
            string connStr = "" + @"Standard File|" + shppath + @"; Standard DataBase=" + password + ";Standard OLE DB Services=-1";
            ConnectionString = connStr;
        }

        /// <summary>
        /// 测试连接是否可用[OleDB方式]
        /// </summary>
        /// <returns></returns>
        public static bool TestConnection(string connectionString = "")
        {
            // Any exception, including a malformed string rejected by the constructor, is
            // swallowed; the result is true only if the connection reached the Open state, and it
            // is closed before returning either way.
            OleDbConnection conn = null;
            bool isOpen = false;
            try
            {
                if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
                conn = new OleDbConnection(connectionString);
                conn.Open();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (conn != null && conn.State.ToString() == "Open")
                    isOpen = true;
            }
            if (conn != null) conn.Close();
            return isOpen;
        }

        /// <summary>
        /// 数据库查询[OleDB方式]
        /// </summary>
        /// <returns></returns>
        public static DataTable QueryToDataTable(out string errorMessage, string sql)
        {
            // Rows are copied by hand: each column gets the default string type and every value is
            // stored through ToString, so numbers and dates come back as text and DBNull becomes
            // an empty string.
            DataTable resultTable = new DataTable();
            errorMessage = string.Empty;
            try
            {
                OleDbConnection conn = new OleDbConnection(ConnectionString);
                conn.Open();
                OleDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                OleDbDataReader reader = cmd.ExecuteReader();
                int m_cols = reader.FieldCount;
                for (int i = 0; i < m_cols; i++)
                {
                    DataColumn m_Col = new DataColumn(reader.GetName(i));
                    resultTable.Columns.Add(m_Col);
                }
                while (reader.Read())
                {
                    DataRow m_Row = resultTable.NewRow();
                    for (int i = 0; i < m_cols; i++)
                    {
                        m_Row[reader.GetName(i)] = reader[reader.GetName(i)].ToString();
                    }
                    resultTable.Rows.Add(m_Row);
                }
                reader.Close();
                conn.Close();
                return resultTable;
            }
            catch (Exception ex)
            {
                // The partly built table is returned, never null, so callers must check
                // errorMessage; two result columns with the same name, for example, fail at
                // Columns.Add and return a table holding only the first.
                errorMessage = ex.Message;
                return resultTable;
            }
        }

        /// <summary>
        /// 获取数据库内所有表名称
        /// </summary>
        /// <returns></returns>
        public static DataTable GetSchemaTable(string connectionString = "")
        {
            if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                conn.Open();
                // Returns the provider's "Tables" metadata collection, one row per listed table,
                // or null if opening or the schema call fails.
                System.Data.DataTable schemaTable = conn.GetSchema("Tables");
                conn.Close();
                return schemaTable;
            }
            catch (Exception ex)
            {
                if (conn != null) conn.Close();
                return null;
            }
        }

        /// <summary>
        /// 获取指定表（层）数据
        /// </summary>
        public static DataTable SelectTableData(string password, string tableName)
        {
            string errorMessage = null;
            SetDataSource(password);//修改连接字符

            // Embedded double quotes are doubled, so a"b becomes "a""b"; a null tableName throws
            // here, outside any catch.
            string sql = "" + @"SELECT * FROM """ + tableName.Replace("\"", "\"\"") + @"""";

            // The error text is dropped, so a failure shows only as a null or incomplete table.
            DataTable tempTable = FillDataTable(out errorMessage, sql);//将sql语句的结果查询到DataTable

            return tempTable;
        }

        /// <summary>
        /// 获取层名
        /// </summary>
        /// <returns></returns>
        public static string[] GetTableNames(string password)
        {
            List<string> layerAliasList = new List<string>();
            string errorMessage = null;
            SetDataSource(password);//修改连接字符

            string filePrefix = "file=";
            // The query is the index-164-style table string for index 664 with "file=" appended;
            // the empty connection argument makes FillDataTable use the string SetDataSource just
            // stored.
            string sql = StringResources.StringTable.BNaRPkHTEZ(664) + filePrefix + "";
            DataTable filesTable = FillDataTable(out errorMessage, sql, "");
            // Null means the query failed before filling, which yields an empty array instead of
            // an error.
            if (filesTable == null) return layerAliasList.ToArray();
            DataRowCollection rows = filesTable.Rows;//filesTable文件列表
            foreach (DataRow row in rows)
            {
                // A result lacking a TABLENAME column makes this indexer throw, and that exception
                // is not caught here.
                string tableName = row["TABLENAME"].ToString();
                layerAliasList.Add(tableName);
            }

            return layerAliasList.ToArray();
        }

        // 执行sql语句
        public static bool TryExecuteCommand(string sqlPath, string conStr = null)
        {
            // The text in sqlPath is run directly as the command; true means only that
            // ExecuteNonQuery did not throw, however many rows it affected, and both objects are
            // disposed on either path.
            if (string.IsNullOrEmpty(conStr)) conStr = ConnectionString;
            OleDbConnection conn = null;
            OleDbCommand cmd = null;
            try
            {
                conn = new OleDbConnection(conStr);
                conn.Open();
                cmd = conn.CreateCommand();
                cmd.CommandText = sqlPath;
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                conn.Dispose();
                return true;
            }
            catch
            {
                if (cmd != null) cmd.Dispose();
                if (conn != null) conn.Dispose();
                return false;
            }
        }

        /// <summary>
        /// 数据库查询[OleDB方式]
        /// </summary>
        /// <returns></returns>
        public static DataTable FillDataTable(out string errorMessage, string sql, string connectionString = "", params OleDbParameter[] cmdParams)
        {
            // resultTable is created just before Fill, so null comes back only when construction,
            // Open or parameter setup fails; an error inside Fill returns that table with
            // errorMessage set.
            DataTable resultTable = null;
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);//根据sql和连接字符串创建命令
                // Opened explicitly because Fill leaves an already-open connection open, which is
                // why it is closed after Fill.
                conn.Open();
                // OLE DB binds parameters by position, so cmdParams must follow the order of the ?
                // placeholders in sql.
                if (cmdParams != null)//参数异化
                {
                    foreach (OleDbParameter parameter in cmdParams)
                        cmd.Parameters.Add(parameter);
                }

                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                resultTable = new DataTable();
                da.Fill(resultTable);
                conn.Close();
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            return resultTable;
        }

        /// <summary>
        /// 获取DataSet
        /// </summary>
        public static DataSet FillDataSet(out string errorMessage, string sql, string connectionString = "", params OleDbParameter[] cmdParams)
        {
            // Null on failure; the connection is closed after Fill, on success and on failure.
            DataSet ds = null;
            errorMessage = string.Empty;
            OleDbConnection conn = null;
            try
            {
                if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
                conn = new OleDbConnection(connectionString);
                conn.Open();
                OleDbCommand cmd = new OleDbCommand();
                cmd.Connection = conn;
                cmd.CommandText = sql;
                if (cmdParams != null)//参数异化
                {
                    foreach (OleDbParameter parameter in cmdParams)
                        cmd.Parameters.Add(parameter);
                }

                OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                // ds exists before Fill, so a Fill error returns it with errorMessage set; it
                // stays null only when opening or setup fails. Each result set becomes its own
                // table.
                ds = new DataSet();
                da.Fill(ds);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return ds;
        }

        /// <summary>
        /// 执行查询，返回查询结果的第一行第一列。若执行失败返回NULL
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static object ExecuteScalar(out string errorMessage, string sql, string connectionString)
        {
            // Null or empty connectionString still falls back to the shared string inside
            // FillDataTable; a non-null result may be DBNull.Value when the first cell is empty.
            DataTable dt = FillDataTable(out errorMessage, sql, connectionString);//对应查询的数据表
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0];//该表的第一个行列元素
            }
            return null;
        }

        /// <summary>
        /// 查询表中数据数量。若返回0，或者出错，都说明不存在该表
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <param name="tableName"></param>
        /// <param name="lib"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static int CountRecords(out string errorMessage, string tableName, string lib, string connectionString = null)
        {
            // tableName serves twice: quoted as the table counted and, with single quotes doubled,
            // as the LIB value, so O'Brien is compared as 'O''Brien'; null tableName or lib
            // becomes an empty string.
            string quotedTableName = QuoteIdentifier(tableName);
            DataTable dt = FillDataTable(out errorMessage, @"select count(*) from " + quotedTableName + @" where LIB = '" + (tableName ?? string.Empty).Replace("'", "''") + @"' and DATALIBNAME = '" + (lib ?? string.Empty).Replace("'", "''") + "'", connectionString);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The cell is converted through its text, so a non-numeric value throws
                // FormatException out of this method instead of filling errorMessage.
                return Convert.ToInt32(dt.Rows[0][0].ToString());
            }
            return 0;
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <param name="sql"></param>
        /// <param name="connectionString"></param>
        /// <param name="cmdParams"></param>
        /// <param name="useTransaction">是否使用事务</param>
        /// <returns>是否有行受影响</returns>
        public static bool ExecuteCommand(out string errorMessage, string sql, string connectionString = "", OleDbParameter[] cmdParams = null, bool useTransaction = false)
        {
            int cmdResult = 0;
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
            if (!useTransaction)//不使用事务
            {
                try
                {
                    OleDbConnection conn = new OleDbConnection(connectionString);
                    if (conn.State != ConnectionState.Open) conn.Open();

                    OleDbCommand cmd = new OleDbCommand();
                    cmd.Connection = conn;
                    cmd.CommandText = sql;

                    if (cmdParams != null)//参数异化
                    {
                        foreach (OleDbParameter parameter in cmdParams)
                            cmd.Parameters.Add(parameter);
                    }

                    cmdResult = cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    cmdResult = -1;
                }
            }
            else//使用事务
            {
                OleDbTransaction transaction = null;
                try
                {
                    OleDbConnection conn = new OleDbConnection(connectionString);//1.获取连接

                    if (conn.State != ConnectionState.Open) conn.Open();
                    transaction = conn.BeginTransaction();//2.事务启用

                    OleDbCommand cmd = new OleDbCommand();//3.获取操作指令
                    cmd.Connection = conn;
                    cmd.CommandText = sql;

                    if (cmdParams != null)//4.参数异化
                    {
                        foreach (OleDbParameter parameter in cmdParams)
                            cmd.Parameters.Add(parameter);
                    }

                    // The command must join the connection's pending transaction, or
                    // ExecuteNonQuery throws InvalidOperationException.
                    cmd.Transaction = transaction;

                    cmdResult = cmd.ExecuteNonQuery();
                    transaction.Commit();//5.执行，提交
                    conn.Close();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                    cmdResult = -1;
                    // Rollback runs only if BeginTransaction succeeded; the transaction covers
                    // this single statement.
                    if (transaction != null) transaction.Rollback();//6.错误回退
                }
            }
            // Errors set -1, so this test folds errors and zero affected rows into false; a
            // statement matching no rows returns false with an empty errorMessage, as do
            // statements for which ExecuteNonQuery reports -1, such as DDL.
            return cmdResult > 0;
        }

        /// <summary>
        /// 获取数据库结构信息
        /// </summary>
        /// <returns></returns>
        public static DataTable GetTableSchema(string password)
        {
            // Like SelectTableData, replaces the shared string before use; returns the schema
            // collection named by index 866, or null if opening or the schema call fails.
            SetDataSource(password);
            string connStr = ConnectionString;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connStr);
                conn.Open();
                DataTable schemaTable = conn.GetSchema(StringResources.StringTable.BNaRPkHTEZ(866));
                conn.Close();
                return schemaTable;
            }
            catch (Exception)
            {
                if (conn != null) conn.Close();
                return null;
            }
        }

        /// <summary>
        /// 数据表更新
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <param name="table"></param>
        /// <param name="tableName"></param>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static bool UpdateTable(out string errorMessage, DataTable table, string tableName, string connectionString = "")
        {
            int updatedRows = 0;
            errorMessage = string.Empty;
            if (string.IsNullOrEmpty(connectionString)) connectionString = ConnectionString;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                if (conn.State != ConnectionState.Open) conn.Open();
                // The where 1=2 query returns no rows but gives the adapter the table's columns,
                // from which OleDbCommandBuilder derives insert, update and delete commands;
                // update and delete need a primary key or unique column.
                OleDbDataAdapter _dataAdapter = new OleDbDataAdapter(
                   "SELECT * FROM " + QuoteIdentifier(tableName) + " where 1=2", conn);
                // ocb is never read, but constructing it attaches the builder to _dataAdapter so
                // Update can use its generated commands.
                OleDbCommandBuilder ocb = new OleDbCommandBuilder(_dataAdapter);
                // Rows are applied by RowState: added inserted, modified updated, deleted removed,
                // unchanged skipped, so a table of only unchanged rows gives 0 and the method
                // returns false.
                updatedRows = _dataAdapter.Update(table);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                updatedRows = -1;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return updatedRows > 0;
        }

        private static string QuoteIdentifier(string name)
        {
            // Doubles any inner double quotes, so my"tab becomes "my""tab"; null gives an empty
            // name between quotes.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
