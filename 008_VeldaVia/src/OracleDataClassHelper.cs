/*
 * Reads table, view, primary-key and column metadata from an Oracle database through
 * DBClassHelper, and runs counted, optionally paged queries for the DataClassHelperBase it
 * extends. ValidateTable rebuilds the four shared base maps in a fixed order: key columns first,
 * then table and view names, then one GetColumnList call per name. GetColumnList flags primary-key
 * columns from keyFieldByTable and answers from tableColumnMap once that map is filled. The
 * connection string is parsed lazily into connectionProperties by each method that formats a query
 * with one of its values. Methods that reach the database open their own connection and close it
 * at the end.
 */
using VeldaVia.IO.DataBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;

internal class OracleDataClassHelper : DataClassHelperBase {
    /// <summary>
    /// Upper-cased key/value pairs taken from the connection string; null until
    /// ParseConnectionString first runs, and both constructors set it to null.
    /// </summary>
    private Dictionary<string, string> connectionProperties;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public OracleDataClassHelper(string connstr, string modelNameSpace) : base(connstr, modelNameSpace, SqlProviderType.OracleClient) {
        this.connectionProperties = null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public OracleDataClassHelper(string connstr, string modelNameSpace, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic) : base(connstr, modelNameSpace, SqlProviderType.OracleClient, dataBaseKyFieldTableDic, tableToTableNameDic) {
        this.connectionProperties = null;
    }

    /// <summary>
    /// Fills connectionProperties once, so later calls return at once and a changed
    /// CurrConnectionString is not reparsed. The string is split on ';' and each segment on '=',
    /// and only segments with exactly one '=' are kept: "Key=val" is stored as KEY → VAL, while an
    /// empty trailing segment or "P=a=b" (three pieces) is dropped. A key repeated in the string
    /// makes Dictionary.Add throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ParseConnectionString() {
        if (this.connectionProperties == null) {
            this.connectionProperties = new Dictionary<string, string>();
            string[] parts = base.CurrConnectionString.Split(new char[] { ';' });
            foreach (string part in parts) {
                string[] pair = part.Split(new char[] { '=' });
                if (pair.Length == 2) {
                    this.connectionProperties.Add(pair[0].ToUpper(), pair[1].ToUpper());
                }
            }
        }
    }

    /// <summary>
    /// Replaces all four base maps, so any earlier cache is discarded. A non-blank tableName
    /// narrows each of the three queries by appending a formatted clause; otherwise every object
    /// the queries return is loaded.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override void ValidateTable(string tableName = null) {
        this.ParseConnectionString();
        base.keyFieldByTable = new Dictionary<string, string>();
        base.tableNameMap = new Dictionary<string, string>();
        base.tableColumnMap = new Dictionary<string, List<Column>>();
        base.tableFieldMap = new Dictionary<string, Dictionary<string, string>>();
        DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
        // Each query format string takes a connectionProperties value under a string-table key,
        // and a missing key throws KeyNotFoundException.
        string tableQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(5266), this.connectionProperties[StringResources.StringTable.BNaRPkHTEZ(5384)]);
        if (!string.IsNullOrWhiteSpace(tableName)) {
            tableQuery = tableQuery + string.Format(StringResources.StringTable.BNaRPkHTEZ(5402), tableName);
        }
        string keyQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(5448), this.connectionProperties[StringResources.StringTable.BNaRPkHTEZ(5804)]);
        if (!string.IsNullOrWhiteSpace(tableName)) {
            keyQuery = keyQuery + string.Format(StringResources.StringTable.BNaRPkHTEZ(5822), tableName);
        }
        string viewQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(5878), this.connectionProperties[StringResources.StringTable.BNaRPkHTEZ(5984)]);
        if (!string.IsNullOrWhiteSpace(tableName)) {
            viewQuery = viewQuery + string.Format(StringResources.StringTable.BNaRPkHTEZ(6002), tableName);
        }
        // All three queries run on the one open connection; views are fetched first but processed
        // after tables.
        DataTable views = DBClassHelper.ExecuteQueryToDataTable(viewQuery, connection);
        DataTable tables = DBClassHelper.ExecuteQueryToDataTable(tableQuery, connection);
        DataTable keys = DBClassHelper.ExecuteQueryToDataTable(keyQuery, connection);
        // Key rows are read only when the table query returned a result, and before the name
        // loops, so keyFieldByTable is ready when GetColumnList checks primary keys.
        if (tables != null) {
            if (keys != null) {
                foreach (DataRow keyRow in keys.Rows) {
                    string keyTableName = keyRow[StringResources.StringTable.BNaRPkHTEZ(6050)].ToString();
                    // Only the first key row per table is kept: if a table's rows list column A
                    // and then B, only A is recorded.
                    if (base.keyFieldByTable.ContainsKey(keyTableName)) {
                        continue;
                    }
                    string keyField = keyRow[StringResources.StringTable.BNaRPkHTEZ(6074)].ToString();
                    base.keyFieldByTable.Add(keyTableName, keyField);
                }
            }
            foreach (DataRow tableRow in tables.Rows) {
                string name = tableRow[StringResources.StringTable.BNaRPkHTEZ(6100)].ToString();
                // Each name maps to itself. A name returned twice, or one shared by a table and a
                // view, makes Add throw.
                base.tableNameMap.Add(name, name);
                if (!base.keyFieldByTable.ContainsKey(name)) {
                    // Tables with no key row get an empty key entry, so every loaded name has one.
                    base.keyFieldByTable.Add(name, "");
                }
            }
        }
        if (views != null) {
            foreach (DataRow viewRow in views.Rows) {
                string viewName = viewRow[StringResources.StringTable.BNaRPkHTEZ(6124)].ToString();
                base.tableNameMap.Add(viewName, viewName);
                if (!base.keyFieldByTable.ContainsKey(viewName)) {
                    base.keyFieldByTable.Add(viewName, "");
                }
            }
        }
        // GetColumnList misses its cache here because tableColumnMap was just reset, so each name
        // costs one more query on a new connection. ToDictionary throws if a table reports the
        // same column name twice.
        foreach (KeyValuePair<string, string> entry in base.tableNameMap) {
            if (!base.tableColumnMap.ContainsKey(entry.Key)) {
                List<Column> columns = this.GetColumnList(entry.Key);
                base.tableColumnMap.Add(entry.Key, columns);
                Dictionary<string, string> fields = columns.ToDictionary(column => column.ColumnName, column => column.TypeName);
                base.tableFieldMap.Add(entry.Key, fields);
            }
        }
        connection.Close();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override List<string> GetTableNameList() {
        this.ParseConnectionString();
        List<string> tableNames = new List<string>();
        string query = string.Format(StringResources.StringTable.BNaRPkHTEZ(6146), this.connectionProperties[StringResources.StringTable.BNaRPkHTEZ(6264)]);
        DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
        DataTable table = DBClassHelper.ExecuteQueryToDataTable(query, connection);
        if (table != null) {
            foreach (DataRow row in table.Rows) {
                string name = row[StringResources.StringTable.BNaRPkHTEZ(6282)].ToString();
                tableNames.Add(name);
            }
        }
        connection.Close();
        return tableNames;
    }

    /// <summary>
    /// Returns the cached list instance from tableColumnMap when present, so callers share that
    /// list. On a miss it queries with tableName and a connection-property value, and leaves
    /// storing the result to ValidateTable.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override List<Column> GetColumnList(string tableName) {
        if ((base.tableColumnMap != null) && base.tableColumnMap.ContainsKey(tableName)) {
            return base.tableColumnMap[tableName];
        }
        this.ParseConnectionString();
        List<Column> columns = new List<Column>();
        DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
        string query = string.Format(StringResources.StringTable.BNaRPkHTEZ(6306), tableName, this.connectionProperties[StringResources.StringTable.BNaRPkHTEZ(6596)]);
        DataTable table = DBClassHelper.ExecuteQueryToDataTable(query, connection);
        if ((table != null) && (table.Rows.Count > 0)) {
            foreach (DataRow row in table.Rows) {
                bool isNull = true;
                // IsNull is true only when the lower-cased cell equals the string-table value; the
                // initial true is always overwritten.
                isNull = row[StringResources.StringTable.BNaRPkHTEZ(6614)].ToString().ToLower() == StringResources.StringTable.BNaRPkHTEZ(6634);
                Column column = new Column {
                    ColumnName = row[StringResources.StringTable.BNaRPkHTEZ(6640)].ToString(),
                    TableName = row[StringResources.StringTable.BNaRPkHTEZ(6666)].ToString(),
                    TypeName = row[StringResources.StringTable.BNaRPkHTEZ(6690)].ToString(),
                    Precision = int.Parse(row[StringResources.StringTable.BNaRPkHTEZ(6712)].ToString()),
                    IsNull = isNull
                };
                // The column is flagged only when its name equals, case-sensitively, the single
                // key field recorded for the table.
                if (base.keyFieldByTable.ContainsKey(tableName) && (base.keyFieldByTable[tableName] == column.ColumnName)) {
                    column.IsPrimaryKey = true;
                }
                columns.Add(column);
            }
        }
        connection.Close();
        return columns;
    }

    /// <summary>
    /// Always runs the count query, and runs the data query only when filter.IsReturnCount is
    /// false. Both queries are built from the where, order-by and return-field fragments.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal override FilterQueryResult QueryWithCount(QueryPageFilter filter) {
        FilterQueryResult result = new FilterQueryResult();
        string whereClause = this.BuildWhereClause(filter);
        string orderBy = this.BuildOrderBy(filter);
        string returnFields = this.BuildReturnFields(filter);
        string countQuery = StringResources.StringTable.BNaRPkHTEZ(6738) + filter.TableName + StringResources.StringTable.BNaRPkHTEZ(6784) + whereClause;
        string dataQuery = string.Empty;
        if (filter.IsPage) {
            // For example, PageSize 20 and PageIndex 3 give startRow 40 and endRow 60. PageIndex 0
            // gives -20, which is clamped to 0, with endRow 0.
            int startRow = filter.PageSize * (filter.PageIndex - 1);
            if (startRow < 0) {
                startRow = 0;
            }
            int endRow = filter.PageSize * filter.PageIndex;
            // returnFields is joined into the format string itself, so any brace it contains is
            // read as a format item. The arguments fill {0} table, {1} endRow, {2} where, {3}
            // order-by and {4} startRow.
            dataQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(6802) + returnFields + StringResources.StringTable.BNaRPkHTEZ(6820), new object[] { filter.TableName, endRow, whereClause, orderBy, startRow });
        } else {
            // Without paging, the fragments are simply concatenated, with the order-by placed
            // directly after the where clause.
            dataQuery = StringResources.StringTable.BNaRPkHTEZ(6994) + returnFields + StringResources.StringTable.BNaRPkHTEZ(7012) + filter.TableName + StringResources.StringTable.BNaRPkHTEZ(7028) + whereClause + orderBy;
        }
        DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
        DataTable countTable = DBClassHelper.ExecuteQueryToDataTable(countQuery, connection);
        // The total is int.Parse of the first cell of the count result, which throws if there is
        // no row or the value is not an integer.
        int totalCount = int.Parse(countTable.Rows[0][0].ToString());
        // When only the count is wanted, the data query is skipped and Result stays unset.
        if (!filter.IsReturnCount) {
            DataTable data = DBClassHelper.ExecuteQueryToDataTable(dataQuery, connection);
            result.Result = data;
        }
        result.TotalCount = totalCount;
        connection.Close();
        return result;
    }
}
