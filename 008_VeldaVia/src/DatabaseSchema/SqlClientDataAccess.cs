/*
 * Reads SQL Server metadata and runs statements, opening a new SqlClient connection through
 * DBClassHelper for each call. GetDBNames lists the databases on the server. ValidateTable resets
 * and refills the inherited caches: the key field for each table, the table names, the column
 * lists and the column type maps. GetColumnList reads from those caches first, so keyFieldByTable
 * must be filled before the column lists for primary-key flags to be set. QueryWithCount builds a
 * count query and a row query from a page filter. ExecuteSqlList runs statements one after
 * another, and BatchUpdate converts dictionaries into a DataTable for a bulk update matched on the
 * primary key.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Types;
using VeldaVia.IO.DataBase;


namespace DatabaseSchema
{
    /// <summary>
    /// SQL Server implementation of DataClassHelperBase; both constructors fix the provider type to
    /// SqlProviderType.SqlClient.
    /// </summary>
    class SqlClientDataAccess : DataClassHelperBase
    {
        public SqlClientDataAccess(string conn_type, string conn_str)
            : base(conn_type, conn_str, SqlProviderType.SqlClient)
        {
        }
        /// <summary>
        /// Passes the key-field-by-table and table-to-name dictionaries to the base constructor
        /// along with the SqlClient provider type.
        /// </summary>
        public SqlClientDataAccess(string conn_type, string conn_str, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic)
            : base(conn_type, conn_str, SqlProviderType.SqlClient, dataBaseKyFieldTableDic, tableToTableNameDic)
        {

        }

        /// <summary>
        /// Returns the database names on the server except master, tempdb, model and msdb.
        /// </summary>
        public override List<string> GetDBNames()
        {
            List<string> dbNames = new List<string>();
            DbConnection dbConn = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            // Switches to master so that sp_databases runs in that context, whatever database the
            // connection string names.
            dbConn.ChangeDatabase("master");
            DataTable table = DBClassHelper.ExecuteQueryToDataTable("EXEC sp_databases", dbConn);

            foreach (DataRow dr in table.Rows)
            {
                string dbName = dr["DATABASE_NAME"].ToString();
                // The comparisons ignore case, so MSDB and msdb are both skipped.
                if (dbName.Equals("master", StringComparison.OrdinalIgnoreCase)
                     || dbName.Equals("tempdb", StringComparison.OrdinalIgnoreCase)
                     || dbName.Equals("model", StringComparison.OrdinalIgnoreCase)
                    || dbName.Equals("MSDB", StringComparison.OrdinalIgnoreCase)
                )
                {
                    continue;
                }
                dbNames.Add(dbName);
            }
            dbConn.Close();

            return dbNames;
            
        }

        /// <summary>
        /// Rebuilds the schema caches from scratch. When dbName is given, both metadata queries are
        /// limited to that catalog and the dbo schema, with single quotes doubled inside the
        /// literal (O'Hara becomes O''Hara).
        /// </summary>
        internal override void ValidateTable(string dbName=null)
        {
            keyFieldByTable = new Dictionary<string, string>();
            tableNameMap = new Dictionary<string, string>();
            tableColumnMap = new Dictionary<string, List<Column>>();
            tableFieldMap = new Dictionary<string, Dictionary<string, string>>();

            string sql_exec_Table = "select table_name from INFORMATION_SCHEMA.TABLES where TABLE_TYPE='BASE TABLE'";
            if (!string.IsNullOrWhiteSpace(dbName))
            {
                sql_exec_Table += string.Format(" and table_catalog='{0}'  and table_schema='dbo'   ;", dbName.Replace("'", "''"));
            }
            string sql_exec_column = @"SELECT cols.TABLE_NAME,
 cols.COLUMN_NAME
FROM  INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS cons INNER JOIN
 INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS cols ON cons.CONSTRAINT_NAME = cols.CONSTRAINT_NAME AND cons.TABLE_NAME = cols.TABLE_NAME
WHERE(cons.CONSTRAINT_TYPE = 'PRIMARY KEY') ";

            if (!string.IsNullOrWhiteSpace(dbName))
            {
                sql_exec_column += string.Format(" and cons.table_catalog='{0}'  and cons.table_schema='dbo'   ;", dbName.Replace("'", "''"));
            }
            DbConnection selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));   
            // If the connection's current database is empty or master, the method returns right
            // after the reset and leaves every cache empty.
            if (string.IsNullOrEmpty(selectConnection.Database) || selectConnection.Database.Equals("master", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            System.Data.DataTable tableList = DBClassHelper.ExecuteQueryToDataTable(sql_exec_Table, selectConnection);
            System.Data.DataTable pkList = DBClassHelper.ExecuteQueryToDataTable(sql_exec_column, selectConnection);
            if (tableList != null)
            {
                
                 
                // Primary keys are loaded before the table list so that only tables without a key
                // get an empty entry. For a composite key, only the first column row returned for
                // that table is kept.
                if (pkList != null)
                {
                    foreach (System.Data.DataRow dr in pkList.Rows)
                    {
                        string currTable = dr["TABLE_NAME"].ToString();
                        string pk = dr["COLUMN_NAME"].ToString();

                        if (!keyFieldByTable.ContainsKey(currTable))
                            keyFieldByTable.Add(currTable, pk);
                    }
                }
                foreach (System.Data.DataRow dr in tableList.Rows)
                {
                    string currTable = dr["table_name"].ToString();
                    // Each table name maps to itself. Tables absent from the primary-key results
                    // are given an empty key, so every listed table has an entry in
                    // keyFieldByTable.
                    tableNameMap.Add(currTable, currTable);

                    if (!keyFieldByTable.ContainsKey(currTable))
                        keyFieldByTable.Add(currTable, "");
                }

            }

            // tableColumnMap was just reset, so GetColumnList misses its cache and queries each
            // table. It reads the keyFieldByTable filled above to mark key columns.
            foreach (KeyValuePair<string,string> tableName in tableNameMap)
            {
                if (!tableColumnMap.ContainsKey(tableName.Key))
                {
                    List<Column> cols = this.GetColumnList(tableName.Key);
                    tableColumnMap.Add(tableName.Key, cols);

                    // Builds the column-name to type-name map stored in tableFieldMap for the same
                    // table.
                    Dictionary<string, string> colType_Dic = cols.ToDictionary(c => c.ColumnName, c => c.TypeName);
                    tableFieldMap.Add(tableName.Key, colType_Dic);
                }
            }
            selectConnection.Close();
        }
        /// <summary>
        /// Lists user tables (sysobjects xtype 'U') in the connection's current database, sorted by
        /// name. It neither reads nor changes the schema caches, and it is not limited to the dbo
        /// schema.
        /// </summary>
        internal override List<string> GetTableNameList()
        {
            List<string> tables = new List<string>();

            string sql_exec_Table = "select name as table_name from sysobjects where xtype='U'  order by name";

            DbConnection selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            System.Data.DataTable tableList = DBClassHelper.ExecuteQueryToDataTable(sql_exec_Table, selectConnection);

            if (tableList != null)
            {
                foreach (System.Data.DataRow dr in tableList.Rows)
                {
                    string currTable = dr["table_name"].ToString();
                    tables.Add(currTable);
                }
            }

            selectConnection.Close();
            return tables;
        }
        /// <summary>
        /// 获取表的信息
        /// </summary>
        /// <param name="tableName"></param>
        internal override List<Column> GetColumnList(string tableName)
        {

            // Returns the cached list when ValidateTable has already loaded this table, so the
            // database is queried only on a cache miss.
            if (tableColumnMap != null && tableColumnMap.ContainsKey(tableName))
            {
                return tableColumnMap[tableName];
            }

            List<Column> cols = new List<Column>();
            DbConnection selectConnection = null;
            try
            {
                selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));

                // Doubling single quotes keeps the name inside the N'...' literal; for example,
                // a'b is sent as N'a''b'.
                string escapedTableName = tableName.Replace("'", "''");
                string sql = string.Format("EXEC SP_COLUMNS {0};", "N'" + escapedTableName + "'");

                System.Data.DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, selectConnection);

                // When sp_columns returns nothing, this falls back to a
                // syscolumns/systypes/sysobjects query. Its columns are aliased to the sp_columns
                // names, so the mapping loop below reads either result the same way.
                if (dt == null || dt.Rows.Count == 0)
                {
                    sql = string.Format(@"select a.name as column_name,b.name as type_name,COLUMNPROPERTY(a.id,a.name,'PRECISION') as [precision],COLUMNPROPERTY(a.id,a.name,'Scale') as [scale],a.isnullable as [nullable],'' as [remarks] 
from syscolumns a left join systypes b on a.xtype=b.xusertype
inner join sysobjects d on a.id=d.id
where d.name ='{0}' ", escapedTableName);
                    dt = DBClassHelper.ExecuteQueryToDataTable(sql, selectConnection);
                }
     
                if (dt != null)
                {
                    foreach (System.Data.DataRow dr in dt.Rows)
                    {
                        // A DBNull precision or scale becomes 0, and nullable is true only when it
                        // is present and non-zero.
                        Column c = new Column()
                        {
                            ColumnName = dr["column_name"].ToString(),
                            TableName = dr["column_name"].ToString(),
                            TypeName = dr["type_name"].ToString(),
                            Label = dr["remarks"].ToString(),
                            Precision = dr["precision"] == DBNull.Value ? 0 : Convert.ToInt32(dr["precision"]),
                            Scale = dr["scale"] == DBNull.Value ? (byte)0 : Convert.ToByte(dr["scale"]),
                            IsNull = dr["nullable"] != DBNull.Value && Convert.ToInt32(dr["nullable"]) != 0
                        };
                        // A column is marked as primary key only if it equals the single key
                        // stored for the table; an empty entry matches no column.
                        if (keyFieldByTable.ContainsKey(tableName) && keyFieldByTable[tableName] == c.ColumnName)
                            c.IsPrimaryKey = true;

                        cols.Add(c);
                    }
                }
            }
            catch
            {
                throw;
                
            }
            finally
            {
                // The connection is closed whether the queries succeed or throw.
                if (selectConnection != null)
                    selectConnection.Close();
            }
            return cols;
            
        }

        /// <summary>
        /// Drops null and empty statements, then runs the rest in order on one command and
        /// connection. No transaction is started here, so statements that ran before a failing one
        /// are not undone by this method.
        /// </summary>
        public override void ExecuteSqlList(List<string> sqlList)
        {
            List<string> sqlListNoEmpty = sqlList.Where(c => !string.IsNullOrEmpty(c)).ToList();

            DbConnection selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));

            System.Data.IDbCommand cmd = selectConnection.CreateCommand();
            try
            {
                foreach (string sql in sqlListNoEmpty)
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                cmd.Dispose();
            }
            catch 
            {
                cmd.Dispose();
                throw;
            }

            selectConnection.Close();
        }

        /// <summary>
        /// Runs a count query and, unless IsReturnCount is set, a row query on the same connection.
        /// Both use the filter's where clause, order-by and return-field fragments. TotalCount is
        /// always set; Result is set only when rows are fetched.
        /// </summary>
        internal override  FilterQueryResult QueryWithCount(QueryPageFilter filter)
        {
            FilterQueryResult result = new FilterQueryResult();
            string strWhere = BuildWhereClause(filter);
            string orderby = BuildOrderBy(filter);
            string topStr = BuildReturnFields(filter);
            string selectClause = @"select count(0) from  " + filter.TableName + " where " + strWhere;
 

            string sqlText = string.Empty;

            // IsReturnFirst takes precedence over IsPage; if neither is set, all matching rows are
            // selected.
            if (filter.IsReturnFirst)
            {
                sqlText = "select top 1 " + topStr + " * from " + filter.TableName + " where " + strWhere + orderby;
            }
            else if (filter.IsPage)
            {
                // Paging skips the first (PageIndex-1)*PageSize IDs. For example, PageSize 20 and
                // PageIndex 3 give StartIndex 40, so the query takes the top 20 rows whose ID is
                // not among the first 40 under the same filter and order. PageIndex 0 or less is
                // clamped to a start of 0. This branch needs an ID column.
                int StartIndex = filter.PageSize * (filter.PageIndex - 1);
                if (StartIndex < 0)
                    StartIndex = 0;
                sqlText = "select top " + filter.PageSize.ToString() + " " + topStr + " from " + filter.TableName + " where ID not in(select top " + StartIndex.ToString()
                + " ID from " + filter.TableName + " where " + strWhere + orderby + ") and " + strWhere + " " + orderby;
            }
            else
            {
                sqlText = " select " + topStr + " * from " + filter.TableName + " where " + strWhere + orderby;
            }

            DbConnection selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));

            DataTable countTable =DBClassHelper.ExecuteQueryToDataTable(selectClause, selectConnection);
            // count(0) returns one row with one column, which is parsed as the total.
            int totalCount = int.Parse(countTable.Rows[0][0].ToString());
            if (!filter.IsReturnCount)//是否返回记录集，只是获取数量
            {
                DataTable returnTable = DBClassHelper.ExecuteQueryToDataTable(sqlText, selectConnection);
                result.Result = returnTable;
            }

            result.TotalCount = totalCount;

            selectConnection.Close();

            return result;
        }

        /// <summary>
        /// 批量更新
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="cols"></param>
        /// <param name="datas"></param>
        public override void BatchUpdate(string tableName, List<Column> cols, Dictionary<string, object>[] datas)
        {
            System.Data.DataTable dt = CreateDataTableFromColumns(cols);
            dt.TableName = tableName;

            // Each dictionary becomes one row. Null values and values whose text is empty leave
            // the cell at its default. Keys or values the table rejects are dropped by the empty
            // catch.
            foreach (Dictionary<string, object> dicRow in datas)
            {
                System.Data.DataRow dr = dt.NewRow();
                foreach (string key in dicRow.Keys)
                {
                    if (dicRow.ContainsKey(key))
                    {
                        try
                        {
                            object val = dicRow[key];
                            if (val != null && !string.IsNullOrEmpty(val.ToString()))
                                dr[key] = val;
                        }
                        catch
                        { }
                    }
                }
                dt.Rows.Add(dr);
            }

            // Nothing is sent to the server when datas is empty.
            if (dt != null && dt.Rows.Count > 0)
            {
                SqlConnection selectConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType)) as SqlConnection;

                //主键
                string primaryKeyColumnNames = cols.FirstOrDefault(c => c.IsPrimaryKey).ColumnName;

                // The primary key is taken from the first column in cols with IsPrimaryKey set and
                // is passed as the match column for the bulk update.
                SqlBulkHelper.BatchUpdate(selectConnection, dt, primaryKeyColumnNames, tableName, null, null);

                selectConnection.Close();
            }
        }
    }
}
