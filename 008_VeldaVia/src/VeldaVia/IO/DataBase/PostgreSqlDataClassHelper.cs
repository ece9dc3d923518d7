/*
 * Reads database, schema, table, primary-key and column metadata from PostgreSQL through
 * DBClassHelper for the DataClassHelperBase it extends, with table and column lookups scoped to a
 * schema. The overrides ValidateTable, GetTableNameList and GetColumnList pass the current
 * SchemaName to variants that take a schema and can also be called directly. LoadTableMetadata
 * rebuilds the four shared base maps: key columns first, then table names, then one GetColumnList
 * call per name, which flags primary keys from keyFieldByTable and answers from tableColumnMap
 * once it is filled. TableName decorates the current table name with the schema when one is set.
 */
namespace VeldaVia.IO.DataBase {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.CompilerServices;

    public class PostgreSqlDataClassHelper : DataClassHelperBase {
        // 字段
        private string schemaName;
        /// <summary>
        /// Connection-string pairs with upper-cased keys and lower-cased values; null until
        /// ParseConnectionString runs.
        /// </summary>
        private Dictionary<string, string> connectionProperties;

        // 方法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostgreSqlDataClassHelper(string connstr, string modelNameSpace) : base(connstr, modelNameSpace, SqlProviderType.PostgreSqlClient) {
            // Both constructors start schemaName from a string-table entry. ValidateTable,
            // GetTableNameList and GetColumnList use that value until SchemaName is assigned.
            this.schemaName = StringResources.StringTable.BNaRPkHTEZ(7046);
            this.connectionProperties = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PostgreSqlDataClassHelper(string connstr, string modelNameSpace, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic) : base(connstr, modelNameSpace, SqlProviderType.PostgreSqlClient, dataBaseKyFieldTableDic, tableToTableNameDic) {
            this.schemaName = StringResources.StringTable.BNaRPkHTEZ(7062);
            this.connectionProperties = null;
        }

        /// <summary>
        /// Runs a fixed string-table query and returns the text of one named column from each row,
        /// in result order. No connection-string value is involved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetDBNames() {
            List<string> names = new List<string>();
            DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
            DataTable table = DBClassHelper.ExecuteQueryToDataTable(StringResources.StringTable.BNaRPkHTEZ(7134), connection);
            foreach (DataRow row in table.Rows) {
                string name = row[StringResources.StringTable.BNaRPkHTEZ(7256)].ToString();
                names.Add(name);
            }
            connection.Close();
            return names;
        }

        /// <summary>
        /// Same shape as GetDBNames, with a different fixed query and result column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetSchemaNames() {
            List<string> names = new List<string>();
            DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
            DataTable table = DBClassHelper.ExecuteQueryToDataTable(StringResources.StringTable.BNaRPkHTEZ(7274), connection);
            foreach (DataRow row in table.Rows) {
                string name = row[StringResources.StringTable.BNaRPkHTEZ(7774)].ToString();
                names.Add(name);
            }
            connection.Close();
            return names;
        }

        /// <summary>
        /// Parses the string only once. It splits on ';' and then '=', and keeps only segments with
        /// exactly one '='. Keys are upper-cased and values lower-cased, so "Key=VaL" becomes KEY →
        /// val. A repeated key makes Dictionary.Add throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseConnectionString() {
            if (this.connectionProperties == null) {
                this.connectionProperties = new Dictionary<string, string>();
                string[] parts = base.CurrConnectionString.Split(new char[] { ';' });
                foreach (string part in parts) {
                    string[] pair = part.Split(new char[] { '=' });
                    if (pair.Length == 2) {
                        this.connectionProperties.Add(pair[0].ToUpper(), pair[1].ToLower());
                    }
                }
            }
        }

        /// <summary>
        /// Loads metadata for the schema currently held in SchemaName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ValidateTable(string tableName = null) {
            this.LoadTableMetadata(this.schemaName, tableName);
        }

        /// <summary>
        /// Replaces the four base maps, so earlier cached columns are discarded. schema fills both
        /// query format strings, and a non-blank tableName appends a narrowing clause to each. No
        /// views are loaded here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadTableMetadata(string schema, string tableName = null) {
            this.ParseConnectionString();
            base.keyFieldByTable = new Dictionary<string, string>();
            base.tableNameMap = new Dictionary<string, string>();
            base.tableColumnMap = new Dictionary<string, List<Column>>();
            base.tableFieldMap = new Dictionary<string, Dictionary<string, string>>();
            DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
            string tableQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(7800), schema);
            if (!string.IsNullOrWhiteSpace(tableName)) {
                tableQuery = tableQuery + string.Format(StringResources.StringTable.BNaRPkHTEZ(8062), tableName);
            }
            string keyQuery = string.Format(StringResources.StringTable.BNaRPkHTEZ(8106), schema);
            if (!string.IsNullOrWhiteSpace(tableName)) {
                keyQuery = keyQuery + string.Format(StringResources.StringTable.BNaRPkHTEZ(9230), tableName);
            }
            DataTable tables = DBClassHelper.ExecuteQueryToDataTable(tableQuery, connection);
            DataTable keys = DBClassHelper.ExecuteQueryToDataTable(keyQuery, connection);
            // Key rows are processed only when the table query returned a result, and before the
            // table names, so keyFieldByTable is ready for the primary-key check in GetColumnList.
            if (tables != null) {
                if (keys != null) {
                    foreach (DataRow keyRow in keys.Rows) {
                        string keyTableName = keyRow[StringResources.StringTable.BNaRPkHTEZ(9288)].ToString();
                        // The first key row per table wins: if a table's rows list A and then B,
                        // only A is recorded.
                        if (base.keyFieldByTable.ContainsKey(keyTableName)) {
                            continue;
                        }
                        string keyField = keyRow[StringResources.StringTable.BNaRPkHTEZ(9312)].ToString();
                        base.keyFieldByTable.Add(keyTableName, keyField);
                    }
                }
                foreach (DataRow tableRow in tables.Rows) {
                    string name = tableRow[StringResources.StringTable.BNaRPkHTEZ(9338)].ToString();
                    // A table name returned twice makes Add throw. Tables without a key row get an
                    // empty key entry below.
                    base.tableNameMap.Add(name, name);
                    if (!base.keyFieldByTable.ContainsKey(name)) {
                        base.keyFieldByTable.Add(name, "");
                    }
                }
            }
            foreach (KeyValuePair<string, string> entry in base.tableNameMap) {
                if (!base.tableColumnMap.ContainsKey(entry.Key)) {
                    // GetColumnList formats its query with the SchemaName field, not the schema
                    // argument. It misses its cache here because tableColumnMap was just reset.
                    // ToDictionary throws on a repeated column name.
                    List<Column> columns = this.GetColumnList(entry.Key);
                    base.tableColumnMap.Add(entry.Key, columns);
                    Dictionary<string, string> fields = columns.ToDictionary(column => column.ColumnName, column => column.TypeName);
                    base.tableFieldMap.Add(entry.Key, fields);
                }
            }
            connection.Close();
        }

        /// <summary>
        /// Lists the table names in the current SchemaName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override List<string> GetTableNameList() {
            return this.GetTableNamesInSchema(this.schemaName);
        }

        /// <summary>
        /// Formats the string-table query with schema and returns one text column per row, or an
        /// empty list when the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetTableNamesInSchema(string schema) {
            this.ParseConnectionString();
            List<string> tableNames = new List<string>();
            string query = string.Format(StringResources.StringTable.BNaRPkHTEZ(9362), schema);
            DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
            DataTable table = DBClassHelper.ExecuteQueryToDataTable(query, connection);
            if (table != null) {
                foreach (DataRow row in table.Rows) {
                    string name = row[StringResources.StringTable.BNaRPkHTEZ(9624)].ToString();
                    tableNames.Add(name);
                }
            }
            connection.Close();
            return tableNames;
        }

        /// <summary>
        /// Looks up columns in the current SchemaName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override List<Column> GetColumnList(string tableName) {
            return this.GetColumnListInSchema(this.schemaName, tableName);
        }

        /// <summary>
        /// The tableColumnMap cache is keyed by table name only, so a list loaded for one schema is
        /// returned for any schema argument. On a miss the columns are queried but not stored here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<Column> GetColumnListInSchema(string schema, string tableName) {
            if ((base.tableColumnMap != null) && base.tableColumnMap.ContainsKey(tableName)) {
                return base.tableColumnMap[tableName];
            }
            this.ParseConnectionString();
            List<Column> columns = new List<Column>();
            DbConnection connection = DBClassHelper.OpenConnect(base.CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(base.CurrProviderType));
            string query = string.Format(StringResources.StringTable.BNaRPkHTEZ(9648), schema, tableName);
            DataTable table = DBClassHelper.ExecuteQueryToDataTable(query, connection);
            if (table != null) {
                foreach (DataRow row in table.Rows) {
                    // Precision stays 0 when the checked cell is null or DBNull. Otherwise a cell
                    // such as "32" parses to 32, and a non-integer throws.
                    int precision = 0;
                    object precisionValue = row[StringResources.StringTable.BNaRPkHTEZ(10010)];
                    if ((precisionValue != null) && (precisionValue != DBNull.Value)) {
                        precision = int.Parse(row[StringResources.StringTable.BNaRPkHTEZ(10062)].ToString());
                    }
                    // IsNull compares the raw cell text exactly with a string-table value, with no
                    // lower-casing.
                    Column column = new Column {
                        ColumnName = row[StringResources.StringTable.BNaRPkHTEZ(10114)].ToString(),
                        TableName = row[StringResources.StringTable.BNaRPkHTEZ(10140)].ToString(),
                        TypeName = row[StringResources.StringTable.BNaRPkHTEZ(10164)].ToString(),
                        Precision = precision,
                        IsNull = row[StringResources.StringTable.BNaRPkHTEZ(10184)].ToString() == StringResources.StringTable.BNaRPkHTEZ(10210)
                    };
                    // Only the single column whose name matches, case-sensitively, the key
                    // recorded for this table is marked as primary key.
                    if (base.keyFieldByTable.ContainsKey(tableName) && (base.keyFieldByTable[tableName] == column.ColumnName)) {
                        column.IsPrimaryKey = true;
                    }
                    columns.Add(column);
                }
            }
            connection.Close();
            return columns;
        }

        // 属性
        internal override string TableName {
            // Wraps currentTableName in a string-table prefix and suffix. When SchemaName is not
            // null, empty or whitespace, the schema and an extra string-table piece are placed
            // before the table name.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if (!string.IsNullOrWhiteSpace(this.SchemaName)) {
                    return (StringResources.StringTable.BNaRPkHTEZ(7078) + this.SchemaName + StringResources.StringTable.BNaRPkHTEZ(7084) + base.currentTableName + StringResources.StringTable.BNaRPkHTEZ(7094));
                }
                return (StringResources.StringTable.BNaRPkHTEZ(7100) + base.currentTableName + StringResources.StringTable.BNaRPkHTEZ(7106));
            }
            // Stores value as currentTableName unless it equals a composite of three string-table
            // pieces, SchemaName and the present currentTableName. Such a value leaves the stored
            // name unchanged, and no other value is taken apart.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                if (value != (StringResources.StringTable.BNaRPkHTEZ(7112) + this.SchemaName + StringResources.StringTable.BNaRPkHTEZ(7118) + base.currentTableName + StringResources.StringTable.BNaRPkHTEZ(7128))) {
                    base.currentTableName = value;
                }
            }
        }

        /// <summary>
        /// Assigning it changes later ValidateTable, GetTableNameList, GetColumnList and TableName
        /// results, but not columns already cached in tableColumnMap.
        /// </summary>
        public string SchemaName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.schemaName;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                this.schemaName = value;
            }
        }
    }
}
