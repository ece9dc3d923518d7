/*
 * Reads SQLite schema data and runs filtered, optionally paged queries for the shared data access
 * base class. ValidateTable lists tables from sqlite_master and records each table's first primary
 * key column in keyFieldByTable. GetColumnList later reads that map to flag key columns, so
 * ValidateTable should run first. Every method opens its own connection through DBClassHelper,
 * using the provider name from SqlHelperFactory, runs its queries on it and closes it before
 * returning. QueryWithCount always runs a count query and adds the row query only when the caller
 * wants rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using VeldaVia.IO.DataBase;
namespace SqliteProvider
{
    /// <summary>
    /// Sqlite 数据访问帮助类
    /// </summary>
    internal class SqliteDataClassHelper : DataClassHelperBase
    {
        /// <summary>
        /// SqliteDataClassHelper
        /// </summary>
        /// <param name="constr"></param>
        /// <param name="namespaceName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SqliteDataClassHelper(string constr, string namespaceName)
            : base(constr, namespaceName, SqlProviderType.Sqlite)
        {
        }

        /// <summary>
        /// SqliteDataClassHelper
        /// </summary>
        /// <param name="constr"></param>
        /// <param name="namespaceName"></param>
        /// <param name="dataBaseKyFieldTableDic"></param>
        /// <param name="tableToTableNameDic"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SqliteDataClassHelper(string constr, string namespaceName, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic)
            : base(constr, namespaceName, SqlProviderType.Sqlite, dataBaseKyFieldTableDic, tableToTableNameDic)
        {
        }


        /// <summary>
        /// 求出数据库表与主键的关系
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ValidateTable(string column = null)
        {
            // Both maps are rebuilt from scratch on each call, so a call given a table name leaves
            // only that table in them.
            keyFieldByTable = new Dictionary<string, string>();
            tableNameMap = new Dictionary<string, string>();
            string sql = @"select Name from sqlite_master where type='table'";
            // The optional name narrows the lookup to one table. Doubling single quotes keeps a
            // name such as it's inside the SQL string literal.
            if (!string.IsNullOrWhiteSpace(column))
                sql += string.Format(" and Name='{0}'", column.Replace("'", "''"));


            DbConnection dbConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, dbConnection);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    string table = row["Name"].ToString();
                    tableNameMap.Add(table, table);

                    #region 
                    // Reads the columns of each table; the name is quoted the same way as above.
                    string sql2 = @"PRAGMA table_info('" + table.Replace("'", "''") + "')";
                    DataTable dt2 = DBClassHelper.ExecuteQueryToDataTable(sql2, dbConnection);
                    // pk is the column's place in the primary key, 0 for a column outside it.
                    DataRow[] drs = dt2.Select("pk = 1");
                    // A table without a primary key still gets an entry, mapped to an empty
                    // string, so later lookups find the table.
                    if (drs.Length > 0)
                    {
                        string str = drs[0]["name"].ToString();
                        // Only the first key column is kept for each table.
                        keyFieldByTable.Add(table, str);
                    }
                    else
                        keyFieldByTable.Add(table, "");
                    #endregion
                }
            }
            dbConnection.Close();
        }

        /// <summary>
        /// 获取数据库表名列表
        /// </summary>
        /// <returns>表名列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override List<string> GetTableNameList()
        {
            List<string> tablesList = new List<string>();
            string sql = @"SELECT name FROM sqlite_master WHERE type='table'";
            DbConnection dbConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, dbConnection);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // The query selects lowercase name, but DataRow lookup falls back to a
                    // case-insensitive column match, so "Name" still reads it.
                    string table = row["Name"].ToString();
                    tablesList.Add(table);
                }
            }
            dbConnection.Close();

            return tablesList;
        }

        /// <summary>
        /// 获取表的字段列表
        /// </summary>
        /// <param name="table">表名</param>
        /// <returns>字段列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override List<Column> GetColumnList(string table)
        {
            List<Column> columns = new List<Column>();
            DbConnection dbConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            string sql = @"PRAGMA table_info('" + (table ?? string.Empty).Replace("'", "''") + "')";
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, dbConnection);

            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // notnull is 1 for a column with a NOT NULL constraint, so IsNull is true only
                    // for a reading of 0.
                    Column column = new Column
                    {
                        ColumnName = row["name"].ToString(), //字段名
                        TableName = table, //表名
                        TypeName = row["type"].ToString(), //类型名
                        IsNull = row["notnull"].ToString() == "0", //是否为空
                    };
                    // The key flag comes from keyFieldByTable, so at most one column per table is
                    // marked, and none for a table that ValidateTable did not record.
                    if (keyFieldByTable.ContainsKey(table) && keyFieldByTable[table] == column.ColumnName)
                        column.IsPrimaryKey = true;

                    columns.Add(column);
                }
            }
            dbConnection.Close();
            return columns;
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <returns>分页内容</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FilterQueryResult QueryWithCount(QueryPageFilter queryFilter)
        {
            FilterQueryResult result = new FilterQueryResult();
            // Where, order-by and column-list text come from base-class builders. The where text
            // follows the keyword where directly in every query below.
            string str_where = this.BuildWhereClause(queryFilter);
            string str_orderby = this.BuildOrderBy(queryFilter);
            string str_cols = this.BuildReturnFields(queryFilter);

            string tableName = QuoteIdentifier(queryFilter.TableName);
            // The count covers every matching row, whatever the paging.
            string str_sql_count = @" SELECT COUNT(1) from " + tableName + " where " + str_where;
            string str_sql = string.Empty;
            if (queryFilter.IsPage)
            {//有页码条件分页查询
                // Paging skips the rows of earlier pages: PageSize 10 and PageIndex 3 give skip
                // 20. PageIndex 0 would give -10, which is clamped to 0.
                int skip = queryFilter.PageSize * (queryFilter.PageIndex - 1);
                if (skip < 0)
                    skip = 0;
                // The inner query drops the rowids of the first skip matching rows in sort order.
                // The outer query then filters and orders the rest again and takes PageSize rows,
                // so PageSize 10 with skip 20 yields matches 21 to 30.
                str_sql += @"select " + str_cols + " from (select * from " + tableName
                    + " where rowid not in (select rowid from " + tableName + " where " + str_where + str_orderby
                    + " limit " + skip.ToString() + ")) t where " + str_where + " " + str_orderby + " limit " + queryFilter.PageSize.ToString();
            }
            else
                str_sql += "select " + str_cols + " from " + tableName + " where "
                    + str_where + str_orderby;

            DbConnection dbConnection = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            DataTable dt_count = DBClassHelper.ExecuteQueryToDataTable(str_sql_count, dbConnection);
            int count = int.Parse(dt_count.Rows[0][0].ToString());

            // When only the count is wanted, the row query is not run and Result stays unset.
            if (!queryFilter.IsReturnCount)
            {
                DataTable dt = DBClassHelper.ExecuteQueryToDataTable(str_sql, dbConnection);
                result.Result = dt;
            }
            //获得总行数
            result.TotalCount = count;

            dbConnection.Close();
            return result;
        }

        /// <summary>
        /// 将表名作为 SQLite 标识符加引号
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            // Wraps the name in double quotes and doubles any inner quote, so my"tab becomes
            // "my""tab". A null name gives an empty quoted identifier.
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
