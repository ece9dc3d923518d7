/*
 * Reads MySQL schema metadata (database names, table names, per-table columns and key fields) and
 * runs filtered, ordered, optionally paged queries with a total count, all over connections opened
 * by DBClassHelper from the inherited connection string. testFunc lazily splits the connection
 * string into a key/value dictionary, which ValidateTable, GetTableNameList and GetColumnList
 * index to fill their SQL templates. ValidateTable rebuilds the inherited caches: two queries fill
 * keyFieldByTable and tableNameMap, then GetColumnList is called per table to fill tableColumnMap
 * and tableFieldMap. GetColumnList answers from tableColumnMap when it can, and otherwise queries,
 * flagging the column whose name matches keyFieldByTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using VeldaVia.IO.DataBase;

namespace MySqlSchema
{
    /// <summary>
    /// Both constructors pass SqlProviderType.MySqlClient to the base, so every connection here is
    /// opened with that provider's type name.
    /// </summary>
    internal class MySqlMetadataHelper : DataClassHelperBase
    {
        /// <summary>
        /// Uppercased connection-string keys mapped to lowercased values; null until testFunc first
        /// runs, after which it is built once and reused.
        /// </summary>
        Dictionary<string, string> _dicConnection;
        public MySqlMetadataHelper(string connect, string connectionString) : base(connect, connectionString, SqlProviderType.MySqlClient)
        {
            this._dicConnection = null;
        }
        /// <summary>
        /// Same as the two-argument form, but also forwards the two dictionaries to the base
        /// constructor; _dicConnection still starts null.
        /// </summary>
        public MySqlMetadataHelper(string connect, string connectionString, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic) : base(connect, connectionString, SqlProviderType.MySqlClient, dataBaseKyFieldTableDic, tableToTableNameDic)
        {
            this._dicConnection = null;
        }
        /// <summary>
        /// Runs one string-table query, reads a named column from each row and returns the
        /// remaining names in row order.
        /// </summary>
        public override List<string> GetDBNames()
        {

            List<string> res = new List<string>();
            DbConnection con = DBClassHelper.OpenConnect(this.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(this.CurrProviderType));
            string sql = StringResources.StringTable.BNaRPkHTEZ(3256);
            DataTable db = DBClassHelper.ExecuteQueryToDataTable(sql, con);
            foreach (DataRow dr in db.Rows)
            {
                string dbName = dr[StringResources.StringTable.BNaRPkHTEZ(3342)].ToString();
                // A name equal to any of four string-table entries, in any letter case, is
                // skipped.
                if (dbName.Equals(StringResources.StringTable.BNaRPkHTEZ(3368), StringComparison.OrdinalIgnoreCase) || dbName.Equals(StringResources.StringTable.BNaRPkHTEZ(3408), StringComparison.OrdinalIgnoreCase) || dbName.Equals(StringResources.StringTable.BNaRPkHTEZ(3422), StringComparison.OrdinalIgnoreCase) || dbName.Equals(StringResources.StringTable.BNaRPkHTEZ(3462), StringComparison.OrdinalIgnoreCase))
                    continue;
                res.Add(dbName);
            }
            con.Close();
            return res;
        }
        /// <summary>
        /// Splits on ';' and then '=', keeping only pieces with exactly one '='. For example,
        /// "Database=Shop" becomes key "DATABASE" with value "shop". "Password=a=b" gives three
        /// parts and is dropped, as is an empty piece after a trailing ';'. Two keys that differ
        /// only in case make Add throw.
        /// </summary>
        private void testFunc()
        {
            if (this._dicConnection == null)
            {
                this._dicConnection = new Dictionary<string, string>();

                string[] lists = this.CurrConnectionString.Split(';');
                foreach (string l in lists)
                {
                    string[] li = l.Split('=');
                    if (li.Length == 2)
                        this._dicConnection.Add(li[0].ToUpper(), li[1].ToLower());
                }

            }
        }
        /// <summary>
        /// Replaces all four cache dictionaries with new empty ones before querying, so after a
        /// call with a tableName the caches hold only what that call found. When tableName is not
        /// blank, a formatted string-table fragment is appended to both queries.
        /// </summary>
        internal override void ValidateTable(string tableName = null)
        {
            this.testFunc();

            // The new tableColumnMap must exist before the loop below. GetColumnList returns lists
            // cached there, and an old map would hand back stale columns.
            this.keyFieldByTable = new Dictionary<string, string>();
            this.tableNameMap = new Dictionary<string, string>();
            this.tableColumnMap = new Dictionary<string, List<Column>>();
            this.tableFieldMap = new Dictionary<string, Dictionary<string, string>>();

            DbConnection con = DBClassHelper.OpenConnect(this.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(this.CurrProviderType));

            // The dictionary indexer throws KeyNotFoundException if the connection string had no
            // part with the key named by this string-table entry.
            string sql = string.Format(StringResources.StringTable.BNaRPkHTEZ(3472), this._dicConnection[StringResources.StringTable.BNaRPkHTEZ(3626)]);
            if (!string.IsNullOrWhiteSpace(tableName))
                sql += string.Format(StringResources.StringTable.BNaRPkHTEZ(3646), tableName);

            string sql1 = string.Format(StringResources.StringTable.BNaRPkHTEZ(3692), this._dicConnection[StringResources.StringTable.BNaRPkHTEZ(3848)]);
            if (!string.IsNullOrWhiteSpace(tableName))
                sql1 += string.Format(StringResources.StringTable.BNaRPkHTEZ(3868), tableName);

            DataTable dbKey = DBClassHelper.ExecuteQueryToDataTable(sql, con);
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql1, con);

            if (dbKey != null)
            {
                if (dt != null)
                {
                    // Only the first row seen for each table is kept. Later rows naming the same
                    // table are skipped, so each table maps to a single field.
                    foreach (DataRow dr in dt.Rows)
                    {
                        string table1 = dr[StringResources.StringTable.BNaRPkHTEZ(3914)].ToString();
                        if (this.keyFieldByTable.ContainsKey(table1))
                            continue;
                        string a = dr[StringResources.StringTable.BNaRPkHTEZ(3938)].ToString();
                        this.keyFieldByTable.Add(table1, a);
                    }
                }

                // Each table from dbKey is registered under its own name, and Add throws if a name
                // repeats. A table with no row in dt gets an empty key field, so the key lookup in
                // GetColumnList always finds an entry.
                foreach (DataRow dr in dbKey.Rows)
                {
                    string dbName = dr[StringResources.StringTable.BNaRPkHTEZ(3964)].ToString();
                    this.tableNameMap.Add(dbName, dbName);
                    if (!this.keyFieldByTable.ContainsKey(dbName))
                        this.keyFieldByTable.Add(dbName, "");

                }
            }


            // When GetColumnList runs here, tableColumnMap does not yet hold the table. It
            // therefore queries the database on its own connection while con stays open.
            foreach (KeyValuePair<string, string> item in this.tableNameMap)
            {
                if (!this.tableColumnMap.ContainsKey(item.Key))
                {
                    List<Column> colums = this.GetColumnList(item.Key);
                    this.tableColumnMap.Add(item.Key, colums);
                    // ToDictionary throws if a table reports the same column name twice.
                    Dictionary<string, string> ss = colums.ToDictionary(a => a.ColumnName, a => a.TypeName);
                    this.tableFieldMap.Add(item.Key, ss);
                }
            }

            con.Close();


        }



        /// <summary>
        /// Formats the connection-dictionary value into one query and collects a named column per
        /// row; it neither reads nor writes the caches. A null result gives an empty list.
        /// </summary>
        internal override List<string> GetTableNameList()
        {
            this.testFunc();
            List<string> res = new List<string>();
            string sql = string.Format(StringResources.StringTable.BNaRPkHTEZ(3988), this._dicConnection[StringResources.StringTable.BNaRPkHTEZ(4244)]);
            DbConnection con = DBClassHelper.OpenConnect(this.CurrConnectionString,
            SqlHelperFactory.GetSqlPrividerTypeName(this.CurrProviderType));
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, con);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string tableName = dr[StringResources.StringTable.BNaRPkHTEZ(4264)].ToString();
                    res.Add(tableName);
                }
            }
            con.Close();
            return res;
        }
        /// <summary>
        /// A cache hit returns the stored list itself, so a caller that changes it changes the
        /// cache. A miss queries the database but does not store the result; only ValidateTable
        /// fills the cache.
        /// </summary>
        internal override List<Column> GetColumnList(string tableName)
        {
            //把结构保存到内存中
            if (this.tableColumnMap != null && this.tableColumnMap.ContainsKey(tableName))
                return this.tableColumnMap[tableName];

            this.testFunc();
            List<Column> res = new List<Column>();
            DbConnection con = DBClassHelper.OpenConnect(this.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(this.CurrProviderType));
            string sql = string.Format(StringResources.StringTable.BNaRPkHTEZ(4288), this._dicConnection[StringResources.StringTable.BNaRPkHTEZ(4632)], tableName);
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sql, con);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Precision stays 0 when the checked field is null or DBNull. Otherwise it is
                    // parsed with int.Parse, which throws on non-numeric text.
                    int p = 0;
                    object tmp = dr[StringResources.StringTable.BNaRPkHTEZ(4652)];
                    if (tmp != null && tmp != System.DBNull.Value)
                        p = int.Parse(dr[StringResources.StringTable.BNaRPkHTEZ(4704)].ToString());

                    // IsNull is true only when the field text equals a string-table entry exactly,
                    // because string == compares ordinally and is case-sensitive.
                    Column item = new Column
                    {
                        ColumnName = dr[StringResources.StringTable.BNaRPkHTEZ(4756)].ToString(),
                        TableName = dr[StringResources.StringTable.BNaRPkHTEZ(4782)].ToString(),
                        TypeName = dr[StringResources.StringTable.BNaRPkHTEZ(4806)].ToString(),
                        Precision = p,
                        IsNull = dr[StringResources.StringTable.BNaRPkHTEZ(4828)].ToString() == StringResources.StringTable.BNaRPkHTEZ(4854)
                    };
                    // The flag is set only when the field stored by ValidateTable for this table
                    // matches ColumnName exactly.
                    if (this.keyFieldByTable.ContainsKey(tableName) && this.keyFieldByTable[tableName] == item.ColumnName)
                        item.IsPrimaryKey = true;
                    res.Add(item);
                }
            }
            con.Close();
            return res;
        }
        /// <summary>
        /// The count query always runs first on the same connection. The data query runs only when
        /// IsReturnCount is false, so Result is left unset otherwise. The where, order-by and
        /// field-list text come from the base builders.
        /// </summary>
        internal override FilterQueryResult QueryWithCount(QueryPageFilter cmd)
        {
            FilterQueryResult res = new FilterQueryResult();
            string where = this.BuildWhereClause(cmd);

            string oerderByAsc = this.BuildOrderBy(cmd);
            string fields = this.BuildReturnFields(cmd);
            string sqlCount = StringResources.StringTable.BNaRPkHTEZ(4864) + cmd.TableName + StringResources.StringTable.BNaRPkHTEZ(4912) + where;
            string sql = string.Empty;
            // IsReturnFirst takes precedence over IsPage. With neither flag set, every matching
            // row is returned.
            if (cmd.IsReturnFirst)//只返回第一行
            {
                sql = StringResources.StringTable.BNaRPkHTEZ(4932) + fields + StringResources.StringTable.BNaRPkHTEZ(4950) + cmd.TableName + StringResources.StringTable.BNaRPkHTEZ(4968) + where + oerderByAsc + StringResources.StringTable.BNaRPkHTEZ(4988);
            }
            else if (cmd.IsPage)
            {
                // Offset of skipped rows: PageSize 20 and PageIndex 3 give 40. PageIndex 0 gives
                // -20, which is clamped to 0 and so acts like the first page.
                int page = cmd.PageSize * (cmd.PageIndex - 1);
                if (page < 0)
                    page = 0;
                // The paged text embeds the table name, where clause and order-by twice each, with
                // the offset and PageSize written in as literal numbers.
                sql = StringResources.StringTable.BNaRPkHTEZ(5008) + fields + StringResources.StringTable.BNaRPkHTEZ(5026) + cmd.TableName + StringResources.StringTable.BNaRPkHTEZ(5044) + cmd.TableName + StringResources.StringTable.BNaRPkHTEZ(5120) + where + oerderByAsc + StringResources.StringTable.BNaRPkHTEZ(5140) + page.ToString() + StringResources.StringTable.BNaRPkHTEZ(5158) + where + StringResources.StringTable.BNaRPkHTEZ(5180) + oerderByAsc + StringResources.StringTable.BNaRPkHTEZ(5190) + cmd.PageSize.ToString();
            }
            else
            {
                sql = StringResources.StringTable.BNaRPkHTEZ(5208) + fields + StringResources.StringTable.BNaRPkHTEZ(5228) + cmd.TableName + StringResources.StringTable.BNaRPkHTEZ(5246) + where + oerderByAsc;
            }

            DbConnection conn = DBClassHelper.OpenConnect(this.CurrConnectionString,

            SqlHelperFactory.GetSqlPrividerTypeName(this.CurrProviderType));
            DataTable dt = DBClassHelper.ExecuteQueryToDataTable(sqlCount, conn);
            // The total is the first cell of the count result. An empty result table throws on
            // Rows[0], and non-numeric text throws in int.Parse.
            int Count = int.Parse(dt.Rows[0][0].ToString());
            if (!cmd.IsReturnCount)
            {
                DataTable dtResult = DBClassHelper.ExecuteQueryToDataTable(sql, conn);
                res.Result = dtResult;
            }
            res.TotalCount = Count;
            // The connection is closed only after both queries finish.
            conn.Close();
            return res;
        }

    }
}
