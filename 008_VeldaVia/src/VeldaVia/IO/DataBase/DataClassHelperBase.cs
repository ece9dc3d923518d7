/*
 * Builds SQL text by concatenating strings from filter objects, model dictionaries and column
 * definitions, then runs it over connections opened through DBClassHelper. It covers paged and
 * counted queries, upsert and delete batches, schema creation and bulk inserts. Most public entry
 * points take a caller-facing table name, map it through TableToTableNameDic, and refuse any name
 * that is not a key of DataBaseKyFieldTableDic. They then call the internal builders
 * (BuildWhereClause, BuildOrderBy, BuildReturnFields, BuildUpsertSql, BuildRowSql) and an
 * executor. The builders share the TableName field, which each entry point sets before building.
 * Every executor opens its own connection and closes it when the work succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using Microsoft.SqlServer.Types;
using App.Scripting;
namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 动态操作数据库类
    /// </summary>
    public class DataClassHelperBase : IDataClassHelper
    {
        /// <summary>
        /// Backing field of TableName: the table that the most recently built statement targets.
        /// Most entry points and builders overwrite it, so it is state shared between calls rather
        /// than a fixed setting.
        /// </summary>
        internal string currentTableName;
        internal string connectionString;
        /// <summary>
        /// Backing field of TableToTableNameFields. Neither constructor assigns it.
        /// </summary>
        internal Dictionary<string, List<Column>> tableColumnMap;
        /// <summary>
        /// Chooses the SQL dialect branches (SQLite LIMIT paging, MySQL backticks, PostgreSQL plain
        /// names, bracketed names otherwise). It also sets the provider name that OpenConnect
        /// receives.
        /// </summary>
        internal SqlProviderType providerType;
        /// <summary>
        /// Maps a database table name to its primary-key column. Being a key here is the gate every
        /// name-resolving method checks, and BuildRowSql, GetSqlList and ToSqlTableInfo read the
        /// key column from it.
        /// </summary>
        internal Dictionary<string, string> keyFieldByTable;
        /// <summary>
        /// Maps a caller-facing name, such as a model type name, to the database table name. It may
        /// be null, and then names are used exactly as given.
        /// </summary>
        internal Dictionary<string, string> tableNameMap;
        /// <summary>
        /// Maps a table to a map of field name to type name. BuildUpsertSql, GetSqlList and
        /// UpdateObjects index it by table and field, and the type name "date" makes them parse the
        /// value as a DateTime. Neither constructor assigns it.
        /// </summary>
        internal Dictionary<string, Dictionary<string, string>> tableFieldMap;
        /// <summary>
        /// Namespace that is also used as the assembly name when GetArrayType and model conversion
        /// locate model types.
        /// </summary>
        internal string modelnamespace;

        /// <summary>
        /// 初始化，字典为空，通过内部机制合并列，获取差异化字段
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="modelNameSpace"></param>
        /// <param name="providerType"></param>
        public DataClassHelperBase(string connstr, string modelNameSpace, SqlProviderType providerType)
        {
            // This constructor leaves keyFieldByTable and tableNameMap unassigned. Methods that
            // call DataBaseKyFieldTableDic.ContainsKey therefore need keyFieldByTable set some
            // other way before they run.
            this.providerType = SqlProviderType.SqlClient;
            this.providerType = providerType;
            connectionString = connstr;
            modelnamespace = modelNameSpace;
        }
        /// <summary>
        /// 指定数据库表和列的对应关系
        /// </summary>
        /// <param name="connstr"></param>
        /// <param name="modelNameSpace"></param>
        /// <param name="prividerType"></param>
        /// <param name="dataBaseKyFieldTableDic"></param>
        /// <param name="tableToTableNameDic"></param>
        public DataClassHelperBase(string connstr, string modelNameSpace,
            SqlProviderType prividerType, Dictionary<string, string> dataBaseKyFieldTableDic,
            Dictionary<string, string> tableToTableNameDic)
        {
            providerType = SqlProviderType.SqlClient;
            providerType = prividerType;
            connectionString = connstr;
            // Both dictionaries are kept by reference, so entries the caller adds or removes later
            // are seen by every subsequent call.
            keyFieldByTable = dataBaseKyFieldTableDic;
            tableNameMap = tableToTableNameDic;
            modelnamespace = modelNameSpace;
        }



        /// <summary>
        /// Virtual wrapper over currentTableName. All internal reads and writes go through it, so
        /// an overriding class can observe or redirect the current table.
        /// </summary>
        internal virtual string TableName
        {
            get { return currentTableName; }
            set { currentTableName = value; }
        }

        #region  数据库通用操作方法集合
      


        #region SQL语句集合
        /// <summary>
        /// 查询记录集的排序字段
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        internal virtual string BuildOrderBy(QueryPageFilter filters)
        {
            // An empty result lets callers append the clause unconditionally. Example:
            // OrderFieldNames ["Name","Age"] with Desc gives " ORDER BY Name,Age DESC ", and any
            // other OrderByType gives " ASC ".
            string strAsc = string.Empty;
            if (filters != null && filters.OrderFieldNames != null && filters.OrderFieldNames.Length > 0)
            {
                StringBuilder sbField = new StringBuilder();
                for (int i = 0; i < filters.OrderFieldNames.Length; i++)
                {
                    sbField.Append(filters.OrderFieldNames[i]);
                    if (i != filters.OrderFieldNames.Length - 1)
                        sbField.Append(",");
                }
                if (filters.OrderByType == SQLOrderBy.Desc)
                    strAsc = " ORDER BY " + sbField.ToString() + " DESC ";
                else
                    strAsc = " ORDER BY " + sbField.ToString() + " ASC ";
            }
            return strAsc;
        }

        /// <summary>
        /// 构建插入，删除，修改的T-SQL语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="ids"></param>
        internal virtual void DeleteRowsByIds(string tableName, object[] ids)
        {
            // Every entry point calls ValidateTable first. In this class it does nothing.
            ValidateTable(tableName);
            // Resolves the caller's name. If the map is null or has no entry for the name, the
            // name is used as the database table name unchanged.
            string tableNameValue = tableName;
            if (this.TableToTableNameDic != null)
            {
                if (this.TableToTableNameDic.ContainsKey(tableName))
                {
                    tableNameValue = this.TableToTableNameDic[tableName];
                }
            }
            // A table without a registered key column cannot be deleted by id, because the WHERE
            // clause is built from that key. The exception stops the method before any SQL is
            // produced.
            if (!this.DataBaseKyFieldTableDic.ContainsKey(tableNameValue))
            {
                throw new Exception("数据库表名称错误！");
            }

            // BuildRowSql sets TableName again from SqlTableInfo, so both hold the mapped name.
            this.TableName = tableNameValue;

            StringBuilder sbQ2 = new StringBuilder();
            //2 记录集
            foreach (object id in ids)
            {
                // A fresh SqlTableInfo per id holds only the key field. That is the single entry
                // BuildRowSql reads to build the WHERE clause.
                SqlTableInfo sqltable = new SqlTableInfo();
                sqltable.TableName = TableName;
                string keyFieldName = this.DataBaseKyFieldTableDic[tableNameValue];
                sqltable.KeyFieldName = keyFieldName;
                sqltable.Fields = new Dictionary<string, object>();
                sqltable.Fields.Add(keyFieldName, id);
                string sql = BuildRowSql(sqltable);
                sbQ2.AppendLine(sql);
            }

            //3 执行
            if (sbQ2.Length > 0)
            {
                ExecuteSqlList(sbQ2);
            }

        }

        /// <summary>
        /// 执行sql语句列表
        /// </summary>
        /// <param name="sqlList"></param>
        internal virtual void ExecuteSqlList(StringBuilder sqlList)
        {

            //2 执行
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            int s = DBClassHelper.Execute(sqlList.ToString(), conn);

            // The affected-row count returned by Execute is not passed back to callers.
            conn.Close();
            
        }

        /// <summary>
        /// 获取删除代码的SQL语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        internal virtual string BuildRowSql(SqlTableInfo sql)
        {
            // TableName follows the SqlTableInfo being rendered. This keeps the shared field
            // consistent with whichever row was built last.
            this.TableName = sql.TableName;
            ScriptGenerator delQuary = new ScriptGenerator(this.TableName);
            foreach (KeyValuePair<string, object> kv in sql.Fields)
            {
                bool isKeyfield = false;
                if (!string.IsNullOrEmpty(sql.KeyFieldName))
                        isKeyfield = kv.Key == sql.KeyFieldName;
                if (isKeyfield)
                {
                    delQuary.SetTableColumn(new SqlValueFormatting.SqlValueLiteral(kv.Key, kv.Value, CurrProviderType));
                }
                delQuary.AddColumn(kv.Key, kv.Value);
            }
            // The returned statement is built only from the key field. Fields must contain
            // KeyFieldName, otherwise the dictionary lookup throws KeyNotFoundException, and a
            // null KeyFieldName makes the lookup throw ArgumentNullException.
            return "DELETE FROM " + this.TableName + " WHERE " + new SqlValueFormatting.SqlValueLiteral(sql.KeyFieldName, sql.Fields[sql.KeyFieldName], CurrProviderType).ComparisonSql();
        }



        /// <summary>
        /// 构建获取结果集的语句
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        internal virtual DataTable QueryDataTable(QueryPageFilter filters)
        {
            // The WHERE, ORDER BY and column-list fragments depend only on the filter, so building
            // them before TableName is set does not change them.
            string strFlterObj = BuildWhereClause(filters);
            string strAsc = BuildOrderBy(filters);
            string strReturnFields = BuildReturnFields(filters);
            this.TableName = filters.TableName;
            string strSQL = string.Empty;
            if (filters.IsPage)
            {// IsCount is PageCount
                // Rows to skip before the requested page. Example: PageSize 20, PageIndex 3 gives
                // 40, so the query takes TOP 20 rows whose ID is not among the first 40 matching
                // IDs. PageIndex 1 gives 0, and PageIndex 0 gives -20, which is clamped to 0.
                int max = filters.PageSize * (filters.PageIndex - 1);
                if (max < 0)
                    max = 0;
                // Paging excludes earlier rows by a column literally named ID, so the table needs
                // that column. The same WHERE fragment is applied both inside the subquery and to
                // the outer query so both see the same row set.
                strSQL = "SELECT TOP " + filters.PageSize.ToString() + " " + strReturnFields + " FROM "
                    + TableName + " WHERE  ID NOT IN (SELECT TOP " + max.ToString()
                      + " ID  FROM  " + TableName + " WHERE " + strFlterObj + strAsc + ") AND " + strFlterObj;
            }
            else
            {
                // Without paging the query returns every matching row. The order clause is
                // appended after both branches.
                strSQL = "SELECT  " + strReturnFields + " FROM "
                    + TableName + " WHERE " + strFlterObj;
            }
            // In the paged branch this orders the outer page. The subquery already carries the
            // same order, so the skipped rows and the returned page follow one ordering.
            strSQL += strAsc;
            DbConnection conn_RetQF = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            // The helper's connection is used for one query and closed here. The DataTable stays
            // usable after the close.
            DataTable detail = DBClassHelper.ExecuteQueryToDataTable(strSQL, conn_RetQF);
            conn_RetQF.Close();
            return detail;
        }

        /// <summary>
        /// Returns the column list for SELECT: " * " when no fields are requested, otherwise the
        /// names joined with commas and no padding. Example: ["A","B"] gives "A,B", and the callers
        /// add spaces around it.
        /// </summary>
        internal virtual string BuildReturnFields(QueryPageFilter filters)
        {
            if (filters.ReturnFieldNames == null || filters.ReturnFieldNames.Length == 0)
                return " * ";
            else
            {
                StringBuilder strField = new StringBuilder();
                for (int i = 0; i < filters.ReturnFieldNames.Length; i++)
                {
                    if (i != 0)
                        strField.Append(",");
                    strField.Append(filters.ReturnFieldNames[i]);
                }
                return strField.ToString();
            }
        }

        /// <summary>
        /// Runs a count query and, unless only the count is wanted, the row query for the same
        /// filter. It returns both in a FilterQueryResult, with Result null when IsReturnCount is
        /// true.
        /// </summary>
        internal virtual FilterQueryResult QueryWithCount(QueryPageFilter filters)
        {
            FilterQueryResult result = new FilterQueryResult();
            String strFlterObj = BuildWhereClause(filters);
            string strAsc = BuildOrderBy(filters);
            string strReturnFields = BuildReturnFields(filters);
            this.TableName = filters.TableName;
            // The count ignores paging and ordering, so TotalCount is the number of all matching
            // rows, not the page size.
            String CountT_sql = "SELECT count(*) FROM " + TableName + " WHERE " + strFlterObj;
            string strSQL = string.Empty;
            if (filters.IsPage)
            {
                // Same offset rule as QueryDataTable. Example: PageSize 10, PageIndex 2 skips 10
                // rows, and PageIndex 0 or below clamps to 0.
                int startRow = filters.PageSize * (filters.PageIndex - 1);
                if (startRow < 0)
                    startRow = 0;
                // SQL Server style TOP paging by the ID column. Every provider except SQLite gets
                // this form.
                strSQL = "SELECT top " + filters.PageSize.ToString() + " " + strReturnFields + " from  "
                    + TableName + "  where ID not in (select top " + startRow.ToString()
                    + " ID from  " + TableName
                    + " where " + strFlterObj + strAsc + ") and " + strFlterObj + strAsc;
                // For SQLite the TOP form is replaced by LIMIT offset, count. Example: startRow 40
                // and PageSize 20 give " limit 40 , 20".
                if (CurrProviderType == SqlProviderType.Sqlite)
                {// sqlite 分页
                    strSQL = "SELECT   " + strReturnFields + " FROM  "
                   + TableName + "   WHERE " + strFlterObj + strAsc + " limit " + startRow.ToString() +" , " + filters.PageSize.ToString();
                }
             

            }
            else
            {
                strSQL = "SELECT " + strReturnFields + " FROM "
                    + TableName + " WHERE " + strFlterObj + strAsc;
            }
            // One connection serves both the count and the row query.
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            DataTable dtCount = DBClassHelper.ExecuteQueryToDataTable(CountT_sql, conn);
            // count(*) comes back as one row with one column. Parsing its string form makes the
            // result independent of the provider's numeric type, such as Int32 or Int64.
            int count = int.Parse(dtCount.Rows[0][0].ToString());
            if (!filters.IsReturnCount)
            {
                // When IsReturnCount is true the row query is skipped entirely, so callers asking
                // only for the count avoid fetching rows.
                DataTable detail = DBClassHelper.ExecuteQueryToDataTable(strSQL, conn);
                result.Result = detail;
            }
            result.TotalCount = count;
            conn.Close();
            return result;
        }

        /// <summary>
        /// 获取过滤的代码部分
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        internal virtual String BuildWhereClause(QueryPageFilter filters)
        {
            // Each top-level filter is rendered by its runtime type and joined with the name of
            // FilterAndOrType's enum member. count tracks how many fragments were appended, so the
            // joiner goes only between fragments.
            StringBuilder sb = new StringBuilder();
            int count = 0;
            if (filters.Filters != null && filters.Filters.Length > 0)
            {
                foreach (QueryFilterBase filter in filters.Filters)
                {
                    if (count > 0)
                        sb.Append(" " + filters.FilterAndOrType.ToString() + " ");
                    string filterStr = string.Empty;
                    if (filter is QueryFilter)
                        filterStr = BuildFilterClause(filter as QueryFilter);
                    if (filter is SpatialQueryFilter)
                        filterStr = BuildSpatialClause(filter as SpatialQueryFilter);
                    if (filter is AndOrQueryFilter)
                        filterStr = BuildAndOrClause(filter as AndOrQueryFilter);
                    sb.Append(filterStr);
                    count++;
                }

            }
            // A filter list that is null or empty yields "1=1", so callers can always write "WHERE
            // " plus the result. The delete and update methods then affect every row.
            if (count == 0)
                return "1=1";
            else
                return sb.ToString();
        }

        /// <summary>
        /// Renders a nested group in parentheses so its own FilterAndOrType joins its members
        /// independently of the outer joiner. It calls itself for groups inside groups, so nesting
        /// depth is limited only by the filter tree.
        /// </summary>
        internal virtual string BuildAndOrClause(AndOrQueryFilter filter)
        {
            StringBuilder sb = new StringBuilder();
            int count = 0;
            sb.Append(" ( ");
            foreach (QueryFilterBase temp in filter.Filters)
            {
                if (count > 0)
                    sb.Append(" " + filter.FilterAndOrType.ToString() + " ");
                string filterStr = string.Empty;
                if (temp is QueryFilter)
                    filterStr = BuildFilterClause(temp as QueryFilter);
                if (temp is SpatialQueryFilter)
                    filterStr = BuildSpatialClause(temp as SpatialQueryFilter);
                if (temp is AndOrQueryFilter)
                    filterStr = BuildAndOrClause(temp as AndOrQueryFilter);
                sb.Append(filterStr);
                count++;
            }
            sb.Append(" ) ");
            return sb.ToString();
        }

        /// <summary>
        /// Produces a SQL Server geometry comparison: the field, the Sign value's string form, then
        /// geometry::STPointFromText with the filter's WKT and SRID, buffered by 1 when IsTrue
        /// holds and by 0 otherwise. The WKT is placed inside quotes as given.
        /// </summary>
        internal virtual string BuildSpatialClause(SpatialQueryFilter filter)
        {
            string result = string.Format("{0} {1} geometry::STPointFromText('{2}',{3}).STBuffer({4})", filter.FieldName, filter.Sign, filter.Geometry.WKT, filter.Geometry.SRID, filter.IsTrue ? 1 : 0);
            return result;
        }

        /// <summary>
        /// 保证字符串的安全
        /// </summary>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        internal virtual string FormatSqlValue(object fieldValue)
        {
            // Strings get every single quote doubled and are then wrapped in quotes. Example:
            // O'Brien becomes 'O''Brien'.
            if (fieldValue is string)
            {
                string resultValue = fieldValue.ToString();
                if (resultValue.IndexOf("'") > -1)
                {
                    resultValue = resultValue.Replace("'", "''");
                 
                }
                return string.Format("'{0}'", resultValue);
            }
            else if (fieldValue is DBNull || fieldValue is DateTime || fieldValue is Guid)
            {
                // DBNull, DateTime and Guid are quoted from ToString. A DateTime therefore appears
                // in the current culture's format.
                return string.Format("'{0}'", fieldValue.ToString());
            }
            else if (fieldValue is bool)
            {
                // Booleans become 1 or 0, matching a bit column.
                return (bool)fieldValue == true ? 1.ToString() : 0.ToString();
            }
            else
            {
                // A null value returns null, which string.Format prints as nothing. Any other
                // type, such as a number, is written with ToString and no quotes.
                if (fieldValue == null)
                    return null;
                return fieldValue.ToString();
            }
        }

        /// <summary>
        /// 构建查询条件
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        internal virtual string BuildFilterClause(QueryFilter filter)
        {
            //安全字符串，移除注入漏洞
            string fieldValue = FormatSqlValue(filter.Value);
            // A sign not handled by the switch leaves this empty. The empty fragment is still
            // joined into the WHERE clause.
            string filterStr = string.Empty;
            switch (filter.Sign)
            {
                // The null tests ignore Value. The formatted value computed above goes unused for
                // them.
                case SQLSign.IsNuLL:
                    filterStr = string.Format("{0} is null ", filter.FieldName);
                    break;
                case SQLSign.IsNotNuLL:
                    filterStr = string.Format("{0} is not null ", filter.FieldName);
                    break;
                case SQLSign.Equal:
                    // Equality wraps the value in parentheses. Example: field Age with Value 30
                    // gives "Age = (30)", and "Name" with "a" gives "Name = ('a')".
                    filterStr = string.Format("{0} = ({1})", filter.FieldName, fieldValue);
                    break;
                case SQLSign.LessEqualThan:
                    filterStr =string.Format("{0} <= {1}",filter.FieldName,fieldValue);
                    break;
                case SQLSign.LessThan:
                    filterStr =string.Format("{0} < {1}",filter.FieldName,fieldValue);
                    break;
                case SQLSign.Like:
                    // LIKE does not go through FormatSqlValue. It takes the raw value's string
                    // form, doubles its quotes and wraps it in %...%, so "ab" gives Name like
                    // '%ab%'. A null Value gives '%%'.
                    filterStr = filter.FieldName + " like " + "'%" + filter.Value?.ToString()?.Replace("'", "''") + "%'";
                    break;
                case SQLSign.MoreEqualThan:
                    filterStr = string.Format("{0} >= {1}",filter.FieldName,fieldValue);
                    break;
                case SQLSign.MoreThan:
                    filterStr =string.Format("{0} > {1}",filter.FieldName,fieldValue);
                    break;
                case SQLSign.NoEqual:
                    filterStr =string.Format("{0} != {1}",filter.FieldName,fieldValue);
                    break;
                case SQLSign.NotIn:
                    // In and NotIn read Value as a semicolon-separated list. Each token is
                    // formatted on its own. A null Value throws NullReferenceException here.
                    string[] valuesNotin = filter.Value.ToString().Split(';');
                    string values1 = string.Empty;
                    int count1 = 0;
                    foreach (string value in valuesNotin)
                    {
                        // The comma goes after every token except the last. Example: "1; abc ;'x'"
                        // gives 1,'abc','x'.
                        values1 += FormatInListValue(value);
                        count1++;
                        if (count1 != valuesNotin.Length)
                            values1 += ",";
                    }
                    filterStr = filter.FieldName + " not in (" + values1 + ") ";
                    break;
                case SQLSign.In:
                    string[] values = filter.Value.ToString().Split(';');
                    string values2 = string.Empty;
                    int count2 = 0;
                    foreach (string value in values)
                    {
                        values2 += FormatInListValue(value);
                        count2++;
                        if (count2 != values.Length)
                            values2 += ",";
                    }
                    // Example: field Code with Value "2;3" gives "Code in (2,3) ".
                    filterStr = filter.FieldName + " in (" + values2 + ") ";
                    break;
                default:
                    break;
            }
            return filterStr;
        }

        /// <summary>
        /// Decides how one In/NotIn token appears in SQL. Numbers and already-quoted literals are
        /// kept as they are, and anything else is quoted.
        /// </summary>
        private static string FormatInListValue(string value)
        {
            // Trimming lets lists like "1; 2" work, and the trimmed token is what gets emitted.
            string token = value.Trim();
            decimal number;
            // Numbers parse with the invariant culture and Float style, so "1.5", "-2" and "1e3"
            // are emitted unquoted.
            if (decimal.TryParse(token, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
                return token;
            // A token already wrapped in quotes whose inner single quotes all come in doubled
            // pairs is kept. Example: 'it''s' has the inner text it''s, which has no quotes left
            // after removing the pairs, so it passes unchanged.
            if (token.Length >= 2 && token[0] == '\'' && token[token.Length - 1] == '\''
                && token.Substring(1, token.Length - 2).Replace("''", string.Empty).IndexOf('\'') < 0)
                return token;
            // Any other token is quoted with its quotes doubled. Example: a'b becomes 'a''b', and
            // a lone ' becomes ''''.
            return "'" + token.Replace("'", "''") + "'";
        }

        /// <summary>
        /// 构建插入，删除，修改的T-SQL语句
        /// </summary>
        /// <param name="sqlList"></param>
        /// <param name="isnotconvertPart"></param>
        internal virtual void ExecuteModelSql(object[] sqlList, bool isnotconvertPart = false)
        {
            // ModelTypeConvert turns the model objects into table/field/key descriptions, using
            // the key map to find each table's key column. The flag controls whether all
            // properties or only some are taken.
            SqlTableInfo[] sqlstrList = ModelTypeConvert<Object>.GetSqlList(sqlList, this.DataBaseKyFieldTableDic, isnotconvertPart);

            //2 记录集
            StringBuilder sbQ2 = new StringBuilder();
            // Each model becomes one line of script. The whole batch then runs as a single command
            // through the StringBuilder overload, and an empty model array executes nothing.
            foreach (SqlTableInfo sqltable in sqlstrList)
            {
                string sql = BuildUpsertSql(sqltable);
                sbQ2.AppendLine(sql);
            }

            //3 执行
            if (sbQ2.Length > 0)
            {
                ExecuteSqlList(sbQ2);
            }
        }

        /// <summary>
        /// 转换datarow行
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>

        internal virtual SqlTableInfo ToSqlTableInfo(DataRow model)
        {

            // The target table is the DataRow's DataTable.TableName, which is not mapped through
            // TableToTableNameDic. The DataTable must therefore carry the database table name
            // itself.
            string tableName = null;
            Dictionary<string, Object> dic = DicResultsUpdateModels(model, ref tableName);

            SqlTableInfo sqltable = new SqlTableInfo();

            // TableName is set before validation. KeyFieldName stays null when the table has no
            // registered key, and BuildUpsertSql then registers no key column.
            this.TableName = tableName;
            sqltable.TableName = this.TableName;
            ValidateTable(tableName);
            if (this.DataBaseKyFieldTableDic.ContainsKey(tableName))
                sqltable.KeyFieldName = (this.DataBaseKyFieldTableDic[tableName]);
            sqltable.Fields = dic;
            return sqltable;
        }

        /// <summary>
        /// 更新后的字段
        /// </summary>
        /// <param name="m"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private Dictionary<string, Object> DicResultsUpdateModels(DataRow m, ref string tableName)
        {
            // The tableName ref parameter passes the row's table name back to the caller along
            // with the field dictionary.
            DataTable tb = m.Table;
            tableName = tb.TableName;

            Dictionary<string, Object> dic = new Dictionary<string, Object>();

            foreach (DataColumn dc in tb.Columns)
            {
                string propertyName = dc.ColumnName;
                // Null, DBNull and values whose string form is empty are left out. This path
                // therefore cannot write a null or empty value into a column, because such columns
                // simply do not appear.
                if (m[propertyName] != null && m[propertyName] != DBNull.Value && m[propertyName].ToString().Length > 0)
                {
                   
                    // Column names are unique within a DataTable, so Add never meets a duplicate
                    // key here.
                    dic.Add(propertyName, m[propertyName]);
                    
                }
            }
            return dic;
        }



        /// <summary>
        /// Renders one SqlTableInfo as a script through ScriptGenerator. The key column is
        /// registered with SetTableColumn, and every kept field is added with AddColumn.
        /// </summary>
        internal virtual string BuildUpsertSql(SqlTableInfo sql)
        {
            this.TableName = sql.TableName;
            ScriptGenerator addQuary = new ScriptGenerator(this.TableName);
            // The generator receives the provider so its output matches the dialect chosen for
            // this instance.
            addQuary.providerType = this.CurrProviderType;
            foreach (KeyValuePair<string, object> kv in sql.Fields)
            {
                bool isKeyfield = false;
                if (!string.IsNullOrEmpty(sql.KeyFieldName))
                    isKeyfield = kv.Key.ToLower() == sql.KeyFieldName.ToLower();
                if (isKeyfield)
                    addQuary.SetTableColumn(new SqlValueFormatting.SqlValueLiteral(kv.Key, kv.Value, CurrProviderType));
                // For SQLite every field is passed through without the field-map check. DateTime
                // values become a 14-digit yyyyMMddHHmmss string before they reach the generator.
                if (CurrProviderType == SqlProviderType.Sqlite)
                {
                    if (kv.Value is System.DateTime)
                    {
                        string sqliteTime = ((DateTime)kv.Value).ToString("yyyyMMddHHmmss");
                        addQuary.AddColumn(kv.Key, sqliteTime); 
                    }
                    else
                        addQuary.AddColumn(kv.Key, kv.Value);
                    continue;
                }
                // For the other providers, fields that are not in the table's field map are
                // skipped. A table missing from DicTableToTableNameFields throws
                // KeyNotFoundException here.
                if (!this.DicTableToTableNameFields[sql.TableName].ContainsKey(kv.Key))
                {
                    continue;
                }
                
                string mysqlname = DicTableToTableNameFields[sql.TableName][kv.Key];
                // Fields whose mapped type is "date" are parsed with DateTime.Parse in the current
                // culture, so the generator receives a DateTime. A non-empty value that does not
                // parse throws FormatException, while null or empty values are passed unchanged.
                if (mysqlname == "date" && kv.Value != null && !string.IsNullOrEmpty(kv.Value.ToString()))
                {
                    DateTime time = DateTime.Parse(kv.Value.ToString());
                    addQuary.AddColumn(kv.Key, time);
                }
                else
                    addQuary.AddColumn(kv.Key, kv.Value);
            }
            return ScriptGenerator.GenerateScript(addQuary);
        }
        /// <summary>
        /// 获取删除的代码集
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<string> GetDelSqlList(string tableName, object[] ids)
        {
            // Resolves and checks the table exactly as DeleteRowsByIds does, but returns the
            // statements instead of running them.
            ValidateTable(tableName);
            string tableNameValue = tableName;
            if (this.TableToTableNameDic != null)
            {
                if (this.TableToTableNameDic.ContainsKey(tableName))
                {
                    tableNameValue = this.TableToTableNameDic[tableName];
                }
            }
            if (!this.DataBaseKyFieldTableDic.ContainsKey(tableNameValue))
            {
                throw new Exception("数据库表名称错误！");
            }
            List<string> resultSqllist = new List<string>();
            //2 记录集
            foreach (object id in ids)
            {
                SqlTableInfo sqltable = new SqlTableInfo();
                sqltable.TableName = tableNameValue;
                string keyFieldName = this.DataBaseKyFieldTableDic[tableNameValue];
                sqltable.KeyFieldName = keyFieldName;
                sqltable.Fields = new Dictionary<string, object>();
                sqltable.Fields.Add(keyFieldName, id);
                string sql = BuildRowSql(sqltable);
                // Each statement ends with ";" so the list can be joined or run one by one.
                // DeleteObjects<T> runs it through the transactional ExecuteSqlList.
                resultSqllist.Add(sql + ";");
            }
            return resultSqllist;
        }


        /// <summary>
        /// Hook called at the start of most entry points with the caller's table name. It does
        /// nothing in this class, so no name is rejected here.
        /// </summary>
        internal virtual void ValidateTable(string tableName = null)
        {

        }
        #endregion




        #region  与数据库连接的接口
        /// <summary>
        /// Connection string handed to every OpenConnect call.
        /// </summary>
        public string CurrConnectionString
        {
            get { return connectionString; }
        }

        /// <summary>
        /// Exposes tableColumnMap, which neither constructor assigns.
        /// </summary>
        public Dictionary<string, List<Column>> TableToTableNameFields
        {
            get { return tableColumnMap; }
           
        }
        #endregion 与数据库连接的接口

        /// <summary>
        /// Read-only. The provider is fixed once the instance is constructed.
        /// </summary>
        public SqlProviderType CurrProviderType
        {
            get { return providerType; }
        }
        /// <summary>
        /// 数据库表对应的主键字段
        /// </summary>
        public Dictionary<string, string> DataBaseKyFieldTableDic
        {
            get { return keyFieldByTable; }
        }

        /// <summary>
        /// 模型类型对应的表
        /// </summary>
        public Dictionary<string, string> TableToTableNameDic
        {
            get { return tableNameMap; }
        }

        /// <summary>
        /// 表名和字段的映射关系
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DicTableToTableNameFields
        { get { return tableFieldMap; } }
        #endregion 数据库通用操作方法集合

        #region 3通用方法









        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public QueryFilterResult GetQueryResult(QueryPageFilter filter)
        {
            // Resolves the caller's name, checks it has a key column, and writes the resolved name
            // back into the caller's filter object. After the call the filter holds the database
            // table name.
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            filter.TableName = tableName;

            // QueryWithCount applies paging, ordering and the IsReturnCount switch, then the rows
            // are turned into model objects.
            FilterQueryResult resultModel = QueryWithCount(filter);
            QueryFilterResult result = new QueryFilterResult();
            result.TotalCount = resultModel.TotalCount;
            result.TableName = filter.TableName;
            if (!filter.IsReturnCount)
            {
                if (resultModel.Result != null)
                {
                    // Rows become instances of the model type named by ModelNameSpace and the
                    // resolved table name. IsConvertPart is passed through to the converter.
                    IList<object> dataList = ModelTypeConvert<Object>.ConvertToModelFromType(ModelNameSpace, tableName, resultModel.Result, filter.IsConvertPart);

                    result.Result = dataList.ToArray();
                }

            }
            return result;
        }

        /// <summary>
        /// 更新models
        /// </summary>
        /// <param name="sqlList">models列表</param>
        /// <param name="isconvertPart">是否包含所有属性，还是改变的属性</param>
        public void UpdateObjects(object[] sqlList, bool isconvertPart = false)
        {
            // Only a null array is rejected. An empty array builds no SQL and opens no connection.
            if (sqlList == null)
                throw new Exception("参数不能为空！");
            this.ExecuteModelSql(sqlList, isconvertPart);
        }

        /// <summary>
        /// 批量执行sql脚本
        /// </summary>
        /// <param name="sqlList"></param>
        public virtual void ExecuteSqlList(List<string> sqlList)
        {
            // Null and empty entries are dropped first, so callers can pass lists with gaps.
            List<string> conditionSqlList = sqlList.Where(m => !string.IsNullOrEmpty(m)).ToList();
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                                SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            DbTransaction trans = null;
            // A transaction is begun on the connection before any statement runs. Statements then
            // run one at a time in list order through a single command object.
            trans = conn.BeginTransaction();
            IDbCommand cmd = conn.CreateCommand();
            try
            {
                foreach (string sql in conditionSqlList)
                {
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                // After the last statement succeeds, the transaction is committed and the
                // transaction and command are disposed.
                trans.Commit();
                trans.Dispose();
                cmd.Dispose();

            }
            catch
            {
                // Any exception rolls the transaction back and is rethrown unchanged to the
                // caller.
                trans.Rollback();
                trans.Dispose();
                cmd.Dispose();
                throw;
            }
            conn.Close();
        }

        /// <summary>
        /// 批量对sql执行顺序进行控制
        /// </summary>
        /// <param name="sqlList"></param>
        public void ExecuteSqlListSQL(List<string> sqlList)
        {
            // Runs the statements one at a time in list order with no transaction. Statements that
            // ran before a failing one stay applied.
            List<string> conditionSqlList = sqlList.Where(m => !string.IsNullOrEmpty(m)).ToList();
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                                SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            IDbCommand cmd = conn.CreateCommand();
            try
            {
                foreach (string sql in conditionSqlList)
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
            conn.Close();
        }

        /// <summary>
        /// 删除的数据库访问接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="Ids"></param>
        public void DeleteObjects<T>(object[] Ids)
        {
            // The table name is the simple name of T, for example "Road" for a type named Road.
            // GetDelSqlList then maps it through TableToTableNameDic.
            Type type = typeof(T);
            string tableName = type.Name;

            List<string> filterSlqList = GetDelSqlList(tableName, Ids);
            ExecuteSqlList(filterSlqList);
        }

        /// <summary>
        /// Deletes every row matching the filter's WHERE clause on the resolved table. With no
        /// filters the clause is "1=1", so every row is deleted.
        /// </summary>
        public void DeleteObjects(QueryPageFilter filters)
        {
            this.ValidateTable(filters.TableName);
            string tableName = filters.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filters.TableName))
                {
                    tableName = TableToTableNameDic[filters.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }

            this.TableName = tableName;
            string strFlterObj = BuildWhereClause(filters);
            string sql = string.Empty;
            sql = "DELETE FROM " + this.TableName + " WHERE  " + strFlterObj;
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                                SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            // The whole DELETE runs as one statement. The affected-row count is not passed back to
            // the caller.
            int s = DBClassHelper.Execute(sql, conn);
            conn.Close();
        }

        /// <summary>
        /// Runs arbitrary query text on a fresh connection and returns the rows as a DataTable. The
        /// catch block rethrows unchanged.
        /// </summary>
        public DataTable ExecuteSqlToDataTable(string sqlList)
        {
            DataTable dt = null;
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                               SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            try
            {
                dt = DBClassHelper.ExecuteQueryToDataTable(sqlList.ToString(), conn);
            }
            catch
            {

                throw;
            }
            conn.Close();
            return dt;
        }

        /// <summary>
        /// 获取sql列表
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public List<string> GetSqlListFromDataRow(DataRow[] rows)
        {
            // First turns every row into a SqlTableInfo, then renders each one. The statements
            // carry no trailing ";", unlike GetSqlListFromModels and GetDelSqlList.
            List<SqlTableInfo> sqlList = new List<SqlTableInfo>();
            foreach (DataRow row in rows)
            {
                SqlTableInfo sqlTable = ToSqlTableInfo(row);
                sqlList.Add(sqlTable);
            }
            List<string> stringList = new List<string>();
            foreach (SqlTableInfo sqlTableInfo in sqlList)
            {
                string sql = BuildUpsertSql(sqlTableInfo);
                stringList.Add(sql);
            }
            return stringList;
        }

        /// <summary>
        /// Same as GetSqlListFromDataRow for all rows of the table. Each row's table name is read
        /// from that same DataTable.
        /// </summary>
        public List<string> GetSqlListFromDataTable(DataTable dt)
        {
            List<SqlTableInfo> sqlList = new List<SqlTableInfo>();
            foreach (DataRow row in dt.Rows)
            {
                SqlTableInfo sqlTable = ToSqlTableInfo(row);
                sqlList.Add(sqlTable);
            }
            List<string> stringList = new List<string>();
            foreach (SqlTableInfo sqlTableInfo in sqlList)
            {
                string sql = BuildUpsertSql(sqlTableInfo);
                stringList.Add(sql);
            }
            return stringList;
        }
        /// <summary>
        /// Namespace used for model types, also taken as their assembly name in GetArrayType.
        /// </summary>
        public string ModelNameSpace
        {
            get { return modelnamespace; }
        }
        /// <summary>
        /// Public form of DeleteRowsByIds. The ids are deleted in one multi-statement command, not
        /// through the transactional list executor.
        /// </summary>
        public void DeleteObjects(string tableName, object[] Ids)
        {
            this.DeleteRowsByIds(tableName, Ids);
        }
        /// <summary>
        /// Finds the model type for a table by building an assembly-qualified name from the
        /// resolved table name.
        /// </summary>
        public Type GetArrayType(string tableName)
        {
            ValidateTable(tableName);
            string tableNameValue = tableName;
            if (this.TableToTableNameDic != null)
            {
                if (this.TableToTableNameDic.ContainsKey(tableName))
                {
                    tableNameValue = this.TableToTableNameDic[tableName];
                }
            }
            if (!this.DataBaseKyFieldTableDic.ContainsKey(tableNameValue))
            {
                throw new Exception("数据库表名称错误！");
            }
            // Example: ModelNameSpace "My.Models" and resolved table "Road" give
            // "My.Models.Road,My.Models". Type.GetType returns null when no such type loads.
            string typeName = ModelNameSpace + "." + tableNameValue + "," + ModelNameSpace;
            Type typeModel = Type.GetType(typeName);
            return typeModel;
        }


        /// <summary>
        /// Returns null in this class. GetTableNames returns whatever this produces.
        /// </summary>
        internal virtual List<string> GetTableNameList()
        {
            return null;
        }
        /// <summary>
        /// Returns null in this class. GetColumnsFromTable returns whatever this produces.
        /// </summary>
        internal virtual List<Column> GetColumnList(string tableName)
        {
            return null;
        }
        /// <summary>
        /// 获取数据库表名称列表
        /// </summary>
        /// <returns></returns>
        public List<string> GetTableNames()
        {
            // Passes straight through to the virtual list, so the result depends on the runtime
            // class.
            return GetTableNameList();
        }

        /// <summary>
        /// 获取数据库名称列表: here the connection's own database
        /// </summary>
        public virtual List<string> GetDBNames()
        {
            // A connection is opened only to read DbConnection.Database. The result always holds
            // exactly that one name.
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString, SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            List<string> names = new List<string> { conn.Database };
            conn.Close();
            return names;
        }

        /// <summary>
        /// 批量更新: the SQL Server helper does it; the others update nothing
        /// </summary>
        public virtual void BatchUpdate(string tableName, List<Column> cols, Dictionary<string, object>[] datas)
        {
        }


        /// <summary>
        /// 通过表名和列名获取该表的列集合
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public List<Column> GetColumnsFromTable(string tableName)
        {
            // Validation runs first, then the virtual column lookup, which yields null in this
            // class.
            ValidateTable(tableName);
            return GetColumnList(tableName);
        }

        /// <summary>
        /// 根据models生成脚本语句
        /// </summary>
        /// <param name="sqlList"></param>
        /// <param name="isconvertPart"></param>
        /// <returns></returns>
        public List<string> GetSqlListFromModels(object[] sqlList, bool isconvertPart = false)
        {
            // Same conversion as ExecuteModelSql, but the statements are returned with a trailing
            // ";" instead of being executed.
            SqlTableInfo[] sqlstrList = ModelTypeConvert<Object>.GetSqlList(sqlList, this.DataBaseKyFieldTableDic, isconvertPart);
            List<string> result = new List<string>();
            foreach (SqlTableInfo sqltable in sqlstrList)
            {
                string sql = BuildUpsertSql(sqltable);
                result.Add(sql + ";");
            }
            return result;
        }
        /// <summary>
        /// Runs a caller-written query and maps its rows onto a model type named by NameSpaceName
        /// and ModelName.
        /// </summary>
        public QueryFilterResult GetQueryResult(SqlModel filter, params object[] objs)
        {
            if (filter == null)
                throw new Exception("查询参数为空！");

            QueryFilterResult result = new QueryFilterResult();
            // filter.Value is a composite format string filled from objs with ToString and no
            // quoting. Example: "SELECT * FROM Road WHERE Id = {0}" with objs [5] gives "... Id =
            // 5". Literal braces must be written as {{ and }}.
            string sql = string.Format(filter.Value, objs);

            DataTable dt_sql = ExecuteSqlToDataTable(sql);

            if (dt_sql != null)
            {
                // TotalCount is the number of rows this query returned. No separate count query
                // runs.
                result.TotalCount = dt_sql.Rows.Count;
                IList<object> dataList = ModelTypeConvert<Object>.ConvertToModelFromType(filter.NameSpaceName, filter.ModelName, dt_sql, false);

                result.Result = dataList.ToArray();
            }
            return result;
        }

        /// <summary>
        /// Runs GetQueryResult for each filter in order. An exception in any filter stops the whole
        /// call.
        /// </summary>
        public QueryFilterResult[] GetQueryResults(QueryPageFilter[] filters)
        {
            List<QueryFilterResult> results = new List<QueryFilterResult>();
            // A null or empty filter array returns null, not an empty array.
            if (filters == null || filters.Length == 0)
                return null;
            foreach (QueryPageFilter filter in filters)
            {
                QueryFilterResult resultItem = GetQueryResult(filter);
                results.Add(resultItem);
            }
            return results.ToArray();
        }

        /// <summary>
        /// Like GetQueryResult, but each row becomes a column-to-value dictionary instead of a
        /// model object.
        /// </summary>
        private QueryFilterResultDic GetQueryFieldResult(QueryPageFilter filters)
        {
            this.ValidateTable(filters.TableName);
            string tableName = filters.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filters.TableName))
                {
                    tableName = TableToTableNameDic[filters.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            filters.TableName = tableName;

            FilterQueryResult resultModel = QueryWithCount(filters);
            QueryFilterResultDic result = new QueryFilterResultDic();
            result.TotalCount = resultModel.TotalCount;
            result.TableName = filters.TableName;
            if (!filters.IsReturnCount)
            {
                if (resultModel.Result != null)
                {
                    List<Dictionary<string, object>> itemDic = new List<Dictionary<string, object>>();
                    foreach (DataRow row in resultModel.Result.Rows)
                    {

                        // isConvert keeps its default of true here, so NULL string columns come
                        // back as "".
                        Dictionary<string, object> dic = ConvertDataRow(row);
                        itemDic.Add(dic);
                    }
                    result.Result = itemDic.ToArray();
                }
            }
            return result;
        }

        /// <summary>
        /// Copies one row into a dictionary keyed by column name.
        /// </summary>
        public static Dictionary<string, object> ConvertDataRow(DataRow row, bool isConvert = true)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (DataColumn dc in row.Table.Columns)
            {
                // Geometry columns are cast with "as", so DBNull becomes null and a SqlGeometry is
                // kept as the same object.
                if (dc.DataType == typeof(SqlGeometry))
                {
                    object valueTemp = row[dc.ColumnName];
                    SqlGeometry geo = valueTemp as SqlGeometry;
                    dic.Add(dc.ColumnName, geo);
                }
                else
                {
                    // When isConvert is true, string columns are returned as strings and NULL
                    // becomes "". Every other column returns NULL as null and keeps its value as
                    // stored, so an int column yields a boxed int.
                    if (isConvert && dc.DataType == typeof(string))
                        dic.Add(dc.ColumnName, row[dc.ColumnName] == DBNull.Value ? "" : row[dc.ColumnName].ToString());
                    else
                        dic.Add(dc.ColumnName, row[dc.ColumnName] == DBNull.Value ? null : row[dc.ColumnName]);
                }
            }
            return dic;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        public QueryFilterResultDic[] GetQueryFieldResults(QueryPageFilter[] filters)
        {
            // Runs GetQueryFieldResult per filter in order. Null or empty input returns null.
            List<QueryFilterResultDic> results = new List<QueryFilterResultDic>();
            if (filters == null || filters.Length == 0)
                return null;
            foreach (QueryPageFilter filter in filters)
            {
                QueryFilterResultDic resultItem = GetQueryFieldResult(filter);
                results.Add(resultItem);
            }
            return results.ToArray();
        }

        /// <summary>
        /// Formats and runs a caller-written query as GetQueryResult(SqlModel) does, returning one
        /// dictionary per row with NULL strings turned into "".
        /// </summary>
        public Dictionary<string, object>[] GetQueryStatResult(SqlModel filter, params object[] objs)
        {
            if (filter == null)
                throw new Exception("查询参数为空！");

            QueryFilterResult result = new QueryFilterResult();
            string sql = string.Format(filter.Value, objs);

            DataTable dt_sql = ExecuteSqlToDataTable(sql);

            if (dt_sql != null)
            {
                // The array is sized from the row count, and rows fill it in order through the
                // index i.
                Dictionary<string, object>[] arr = new Dictionary<string, object>[dt_sql.Rows.Count];
                int i = 0;
                foreach (DataRow row in dt_sql.Rows)
                {
                    Dictionary<string, object> arr1 = ConvertDataRow(row);
                    arr[i] = arr1;
                    i++;
                }
                return arr;
            }
            else
                return null;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="filter">数据库表名，查询参数</param>
        /// <param name="fieldName"></param>
        public void UpdateDelObjects(QueryPageFilter filter, string fieldName)
        {
            // Sets the column named by fieldName to 1 on every row matching the filter. With no
            // filters the WHERE is "1=1", so every row is updated.
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            this.TableName = tableName;
            filter.TableName = this.TableName;

            string strFlterObj = BuildWhereClause(filter);


            string sql = string.Empty;

            // fieldName and the resolved table name are inserted verbatim. Example: "IsDeleted"
            // gives "UPDATE T SET IsDeleted=1 WHERE ...".
            sql = "UPDATE  " + filter.TableName + "  SET  " + fieldName + "=1  WHERE  " + strFlterObj;
          
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                                SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            int s = DBClassHelper.Execute(sql, conn);
            conn.Close();
        }

        /// <summary>
        /// Same as GetQueryStatResult except that isConvert is false, so NULL string columns come
        /// back as null instead of "".
        /// </summary>
        public Dictionary<string, object>[] GetQueryStatResultN(SqlModel filter, params object[] objs)
        {
            if (filter == null)
                throw new Exception("查询参数为空！");

            QueryFilterResult result = new QueryFilterResult();
            string sql = string.Format(filter.Value, objs);

            DataTable dt_sql = ExecuteSqlToDataTable(sql);

            if (dt_sql != null)
            {
                Dictionary<string, object>[] arr = new Dictionary<string, object>[dt_sql.Rows.Count];
                int i = 0;
                foreach (DataRow row in dt_sql.Rows)
                {
                    Dictionary<string, object> arr1 = ConvertDataRow(row, false);
                    arr[i] = arr1;
                    i++;
                }
                return arr;
            }
            else
                return null;
        }
        /// <summary>
        /// Runs the counted query and returns only the row dictionaries, with NULL strings as "".
        /// It returns null when IsReturnCount is true or no rows came back, and the total count is
        /// not returned.
        /// </summary>
        public Dictionary<string, object>[] GetQueryResultN(QueryPageFilter filter)
        {
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            TableName = tableName;
            filter.TableName = TableName;

            FilterQueryResult resultModel = QueryWithCount(filter);

            QueryFilterResult result = new QueryFilterResult();
            result.TotalCount = resultModel.TotalCount;
            result.TableName = filter.TableName;
            if (!filter.IsReturnCount)
            {
                if (resultModel.Result != null)
                {
                    Dictionary<string, object>[] arrResult = new Dictionary<string, object>[resultModel.Result.Rows.Count];
                    int i = 0;
                    foreach (DataRow row in resultModel.Result.Rows)
                    {
                        Dictionary<string, object> val = ConvertDataRow(row);
                        arrResult[i] = val;
                        i++;
                    }
                    return arrResult;
                }
            }
            return null;
        }

        /// <summary>
        /// 更新models
        /// </summary>
        /// <param name="sqlList">models列表</param>
        /// <param name="isconvertPart">是否包含所有属性，还是改变的属性</param>
        public void UpdateObjects(string tableName, Dictionary<string, object>[] dicList, bool isconvertPart = false)
        {
            // The name is used as given, not mapped through TableToTableNameDic. It must therefore
            // already be a key of DicTableToTableNameFields.
            SqlTableInfo[] sqlstrList = GetSqlList(tableName, dicList, this.DataBaseKyFieldTableDic, isconvertPart);

            //2 记录集
            StringBuilder sbQ2 = new StringBuilder();
            // Each dictionary becomes one statement. They run together as one command, and an
            // empty array executes nothing.
            foreach (SqlTableInfo sqltable in sqlstrList)
            {
                string sql = BuildUpsertSql(sqltable);
                sbQ2.AppendLine(sql);
            }

            //3 执行
            if (sbQ2.Length > 0)
            {
                ExecuteSqlList(sbQ2);
            }
        }

        /// <summary>
        /// Wraps each dictionary as a SqlTableInfo for one table. The key map parameter hides the
        /// property of the same name, so the caller's map is the one consulted.
        /// </summary>
        public SqlTableInfo[] GetSqlList(string tableName, Dictionary<string, object>[] models, Dictionary<string, string> DataBaseKyFieldTableDic, bool ispart = false)
        {
            ValidateTable(tableName);
            List<SqlTableInfo> sqlList = new List<SqlTableInfo>();
            foreach (var model in models)
            {
                SqlTableInfo sqltable = new SqlTableInfo();
                sqltable.TableName = tableName;
                #region 获取key
                // A table without a registered key leaves KeyFieldName null, and BuildUpsertSql
                // then registers no key column.
                if (DataBaseKyFieldTableDic.ContainsKey(tableName))
                    sqltable.KeyFieldName = DataBaseKyFieldTableDic[tableName];
                #endregion
                //和数据库字段对比，删除不在数据库的字段
                Dictionary<string, Object> dic = new Dictionary<string, Object>(model.Where(m => DicTableToTableNameFields[tableName].ContainsKey(m.Key)).ToDictionary(n => n.Key, m => m.Value));

                // Fields are filtered against the table's field map. Example: {ID:1, Name:"x",
                // Extra:2} against fields {ID, Name} keeps {ID:1, Name:"x"}. A table missing from
                // the field map throws KeyNotFoundException.
                sqltable.Fields = dic;
                sqlList.Add(sqltable);
            }
            return sqlList.ToArray();
        }

        /// <summary>
        /// Like GetQueryResultN, but it also reports the total match count through count, and NULL
        /// string columns come back as null.
        /// </summary>
        public Dictionary<string, object>[] GetQueryResultN(QueryPageFilter filter, ref int count)
        {
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            filter.TableName = tableName;

            FilterQueryResult resultModel = QueryWithCount(filter);

            QueryFilterResult result = new QueryFilterResult();
            result.TotalCount = resultModel.TotalCount;
            result.TableName = filter.TableName;
            // count is set before the IsReturnCount check, so a count-only call still returns the
            // total through the ref parameter.
            count = resultModel.TotalCount;
            if (!filter.IsReturnCount)
            {
                if (resultModel.Result != null)
                {
                    Dictionary<string, object>[] arrResult = new Dictionary<string, object>[resultModel.Result.Rows.Count];
                    int i = 0;
                    foreach (DataRow row in resultModel.Result.Rows)
                    {
                        Dictionary<string, object> val = ConvertDataRow(row, false);
                        arrResult[i] = val;
                        i++;
                    }
                    return arrResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Updates every row matching the filter, setting each column named in objs. The field map
        /// is indexed directly, so a key missing from DicTableToTableNameFields throws
        /// KeyNotFoundException.
        /// </summary>
        public void UpdateObjects(Dictionary<string, object> objs, QueryPageFilter filter)
        {
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            filter.TableName = tableName;

            string strFlterObj = BuildWhereClause(filter);
            StringBuilder sb_update = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in objs)
            {
                SqlValueFormatting.SqlValueLiteral arg = null;
                // Fields typed "date" are parsed with DateTime.Parse in the current culture before
                // they become literals. A null value skips parsing.
                string mysqlname = DicTableToTableNameFields[filter.TableName][kv.Key];
                if (mysqlname == "date" && kv.Value != null)
                {
                    DateTime time = DateTime.Parse(kv.Value.ToString());
                    arg = new SqlValueFormatting.SqlValueLiteral(kv.Key, time, CurrProviderType);
                }
                else
                    arg = new SqlValueFormatting.SqlValueLiteral(kv.Key, kv.Value, CurrProviderType);
                if (sb_update.Length > 0)
                    sb_update.Append(",");
                // The same ComparisonSql rendering used for the DELETE condition in BuildRowSql
                // provides each SET assignment. The assignments are joined with commas.
                sb_update.Append(arg.ComparisonSql());
            }

            TableName = tableName;


            // Example: objs {Name:"a"} on table Road with no filters updates Name on every row,
            // because the WHERE is "1=1".
            string sql = string.Format("UPDATE   {0}  SET   {1}   WHERE   {2}", TableName, sb_update.ToString(), strFlterObj);

            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                    SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            int s = DBClassHelper.Execute(sql, conn);
            conn.Close();
        }

        /// <summary>
        /// Returns the count and the row dictionaries together, with NULL strings left as null.
        /// Result stays null when IsReturnCount is true.
        /// </summary>
        public QueryFilterResultDic GetQueryResultDic(QueryPageFilter filter)
        {
            this.ValidateTable(filter.TableName);
            string tableName = filter.TableName;
            if (TableToTableNameDic != null)
            {
                if (TableToTableNameDic.ContainsKey(filter.TableName))
                {
                    tableName = TableToTableNameDic[filter.TableName];
                }
            }
            if (!DataBaseKyFieldTableDic.ContainsKey(tableName))
            {
                throw new Exception("数据库表未记录，请检查数据库！");
            }
            filter.TableName = tableName;

            FilterQueryResult resultModel = QueryWithCount(filter);

            QueryFilterResultDic result = new QueryFilterResultDic();
            result.TotalCount = resultModel.TotalCount;
            result.TableName = filter.TableName;
            if (!filter.IsReturnCount)
            {
                if (resultModel.Result != null)
                {
                    Dictionary<string, object>[] arrResult = new Dictionary<string, object>[resultModel.Result.Rows.Count];
                    int i = 0;
                    foreach (DataRow row in resultModel.Result.Rows)
                    {
                        Dictionary<string, object> val = ConvertDataRow(row, false);
                        arrResult[i] = val;
                        i++;
                    }
                    result.Result = arrResult;
                }
            }
            return result;
        }

		
        /// <summary>
        /// 更新系统表格
        /// </summary>
        /// <param name="tableName"></param>
        public void UpdateSystemTable(string tableName, List<Column> colomns)
        {
            // Works in two modes. If the name is a key of TableToTableNameDic, each column is
            // added to the existing table. Otherwise a new table is created with a primary key.
            // Both modes also write metadata rows into dGSystemObjectName.
            this.ValidateTable(tableName);
            StringBuilder sb = new StringBuilder();
            StringBuilder sbSN = new StringBuilder();
            string sql = "";
            // In this mode the caller's name, not the mapped one, is used in the ALTER and insert
            // statements.
            if (TableToTableNameDic.ContainsKey(tableName))
            {
                // 自定义过表名称后
                foreach (Column c in colomns)
                {
                    // Precision 0 adds no size, -1 adds "(max)", and any other value n adds "(n)".
                    // A "text" column with no size is forced to "(max)".
                    string precision = "";
                    if (c.Precision == 0)
                        precision = "";
                    else if (c.Precision == -1)
                        precision = "(max)";
                    else
                        precision = string.Format("({0})", c.Precision);
                    if (c.TypeName == "text" && string.IsNullOrEmpty(precision))
                        precision = "(max)";
                    string isnull = c.IsNull ? "  NULL" : " NOT NULL";
                    // Example: column Title, type nvarchar, Precision 50, IsNull false gives
                    // "alter table T add Title nvarchar(50) NOT NULL".
                    string sqlField = string.Format("alter table {0} add {1} {2}{3}{4}",tableName, c.ColumnName,c.TypeName,precision,isnull);
                    // Records the column in dGSystemObjectName with Type 'Field'. ColumnName fills
                    // both Key and Name, Label goes in unescaped, and ModifyTime uses getdate().
                    string sqlSN = string.Format("insert into dGSystemObjectName([Object],[Type],[Key],[Label],[Name],[IsHidden],[ModifyTime]) Values('{0}','Field','{2}','{1}','{2}',0,getdate())", tableName, c.Label, c.ColumnName);
                    sb.AppendLine(sqlField);
                    sbSN.AppendLine(sqlSN);
                }
            }
            else
            {
                TableName = tableName;
                // The first column flagged IsPrimaryKey becomes the key. A list with no such
                // column throws before any SQL is built.
                Column primary = colomns.Where(m => m.IsPrimaryKey == true).FirstOrDefault();
                if (primary == null)
                    throw  new Exception("缺少主键！");
                // Table names are quoted per provider: backticks for MySQL, plain for PostgreSQL,
                // and plain for the rest too. Column names get backticks, nothing, or square
                // brackets respectively.
                if(CurrProviderType == SqlProviderType.MySqlClient)
                    sb.AppendLine(string.Format("create table `{0}`", tableName));
                else if(CurrProviderType == SqlProviderType.PostgreSqlClient)
                    sb.AppendLine(string.Format("CREATE TABLE {0}", TableName));
                else
                    sb.AppendLine(string.Format("create table {0}", tableName));
				
                foreach(Column c in colomns)
                {
                    // Same size rule as in the add-column branch: 0 adds nothing, -1 adds "(max)",
                    // n adds "(n)", and text without a size becomes "(max)".
                    string precision = "";
                    if (c.Precision == 0)
                        precision = "";
                    else if (c.Precision == -1)
                        precision = "(max)";
                    else
                        precision = string.Format("({0})", c.Precision);
                    if (c.TypeName == "text" && string.IsNullOrEmpty(precision))
                        precision = "(max)";
                    if (CurrProviderType == SqlProviderType.MySqlClient)
                    {
                        sb.AppendLine(string.Format("`{0}`    {1}{2}    {3}", c.ColumnName, c.TypeName, precision, c.IsNull ? "" : " NOT NULL"));
                    }
                    else if (CurrProviderType == SqlProviderType.PostgreSqlClient)
                    {
                        sb.AppendLine(string.Format("{0}    {1}{2}    {3}", c.ColumnName, c.TypeName, precision, c.IsNull ? "" : " NOT NULL"));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("[{0}]    {1}{2}    {3}", c.ColumnName, c.TypeName, precision, c.IsNull ? "" : " NOT NULL"));
                    }					
                    // Each column gets a 'Field' metadata row, as in the add-column branch.
                    string sqlSN = string.Format("insert into dGSystemObjectName([Object],[Type],[Key],[Label],[Name],[IsHidden],[ModifyTime]) Values('{0}','Field','{2}','{1}','{2}',0,getdate())", TableName, c.Label, c.ColumnName);
                    sbSN.AppendLine(sqlSN);
                }
                //主键
                if (CurrProviderType == SqlProviderType.MySqlClient)
                    sb.AppendLine(string.Format(@"
alter table `{0}`  
   add constraint PK_{1} primary key (`{1}`);

insert into dGSystemObjectName([Object],[Type],[Key],[Label],[Name],[IsHidden],[ModifyTime])
   Values('{0}','Table','{0}','{0}','{0}',0,getdate())", tableName, primary.ColumnName));
                else if(CurrProviderType == SqlProviderType.PostgreSqlClient)
                    sb.AppendLine(string.Format(@"ALTER TABLE {0} add CONSTRAINT PK_{1} PRIMARY KEY ({1});

INSERT INTO dGSystemObjectName([Object],[Type],[Key],[Label],[Name],[IsHidden],[ModifyTime])
   Values('{0}','Table','{0}','{0}','{0}',0,getdate())", tableName, primary.ColumnName));
                else
                    sb.AppendLine(string.Format(@"
alter table {0}  
   add constraint PK_{1} primary key ({1});

insert into dGSystemObjectName([Object],[Type],[Key],[Label],[Name],[IsHidden],[ModifyTime])
   Values('{0}','Table','{0}','{0}','{0}',0,getdate())", tableName, primary.ColumnName));
                    
            }

            // The schema statements come first and the metadata inserts after them, all in one
            // Execute call. In the add-column mode with no columns both parts are empty, and
            // nothing runs.
            sql = sb.ToString() + sbSN.ToString();
            if (!string.IsNullOrEmpty(sql))
            {
                DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                          SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
                int s = DBClassHelper.Execute(sql, conn);
                conn.Close();
            }
        }


        /// <summary>
        /// 批量插入
        /// </summary>
        /// <param name="TableName"></param>
        /// <param name="cols"></param>
        /// <param name="dicList"></param>
        public void BatchInsert(string TableName, List<Column> cols, Dictionary<string, object>[] dicList)
        {
            // The DataTable's columns come from the column definitions, so every dictionary key
            // must name one of them.
            DataTable dt = CreateDataTableFromColumns(cols);
            dt.TableName = TableName;
            DbConnection conn = DBClassHelper.OpenConnect(CurrConnectionString,
                      SqlHelperFactory.GetSqlPrividerTypeName(CurrProviderType));
            // SQL Server uses SqlBulkCopy and MySQL uses MySqlBulkLoader. Any other provider
            // inserts nothing, and the opened connection is closed again.
            if (CurrProviderType ==  SqlProviderType.SqlClient)
            {
                System.Data.SqlClient.SqlConnection sqlConn = conn as System.Data.SqlClient.SqlConnection;
                System.Data.SqlClient.SqlBulkCopy bulkCopy = new System.Data.SqlClient.SqlBulkCopy(sqlConn);
                // The destination is forced into the dbo schema. With no column mappings
                // SqlBulkCopy matches columns by position, so cols must follow the table's column
                // order.
                bulkCopy.DestinationTableName = "dbo." + TableName;
                // The whole set goes as one batch, and a timeout of 0 means no time limit.
                bulkCopy.BatchSize = dicList.Length;
                bulkCopy.BulkCopyTimeout = 0;


                foreach (Dictionary<string, object> dic in dicList)
                {
                    DataRow dr = dt.NewRow();
                    foreach (string fieldName in dic.Keys)
                    {
                        if (dic.ContainsKey(fieldName))
                        {
                            try
                            {

                                object tm = dic[fieldName];
                                // Null or empty-looking values are skipped and the cell stays
                                // DBNull. A key that is not a column, or a value the column type
                                // rejects, throws inside the try and is ignored, so that cell also
                                // stays DBNull.
                                if (tm != null && !string.IsNullOrEmpty(tm.ToString()))
                                    dr[fieldName] = tm;
                            }
                            catch
                            {
                            }
                        }
                    }
                    dt.Rows.Add(dr);
                }
                // An empty dictionary array leaves the table without rows, and the server write is
                // skipped.
                if (dt != null && dt.Rows.Count != 0)
                {
                    bulkCopy.WriteToServer(dt);
                }
            }
            else if (CurrProviderType == SqlProviderType.MySqlClient)
            {
                // Rows are filled with the same skip-and-ignore rules as in the SQL Server branch.
                foreach (Dictionary<string, object> dic in dicList)
                {
                    DataRow dr = dt.NewRow();
                    foreach (string fieldName in dic.Keys)
                    {
                        if (dic.ContainsKey(fieldName))
                        {
                            try
                            {

                                object tm = dic[fieldName];
                                if (tm != null && !string.IsNullOrEmpty(tm.ToString()))
                                    dr[fieldName] = tm;
                            }
                            catch
                            {
                            }
                        }
                    }
                    dt.Rows.Add(dr);
                }

                if (dt != null && dt.Rows.Count != 0)
                {
                    // The loader gets the connection string, not the connection opened above.
                    MySqlBulkLoader.Load(CurrConnectionString, dt);
                }
            }
            conn.Close();
            
        }

        /// <summary>
        /// Builds an empty table whose columns are the first dictionary's keys, all typed object.
        /// An empty array throws IndexOutOfRangeException when it reads element 0.
        /// </summary>
        internal virtual DataTable CreateDataTableFromDict(Dictionary<string, object>[] dicList)
        {
            DataTable dt = new DataTable();
            string[] keys = dicList[0].Keys.ToArray();
            IList<DataColumn> listColums = new List<DataColumn>();
            foreach (string key in keys)
            {
                listColums.Add(new DataColumn(key, typeof(Object)));
            }
            dt.Columns.AddRange(listColums.ToArray());
            return dt;
        }
        /// <summary>
        /// Builds an empty table typed from column definitions. Only the exact lower-case name
        /// "geometry" selects a spatial type: MySqlGeometry for MySQL, SqlGeometry otherwise.
        /// </summary>
        internal virtual DataTable CreateDataTableFromColumns(List<Column> cols)
        {
            DataTable dt = new DataTable();
            IList<DataColumn> listColums = new List<DataColumn>();
            foreach (Column col in cols)
            {
                Type type = null;
                if (col.TypeName == "geometry")
                {
                    if (CurrProviderType == SqlProviderType.MySqlClient)
                        type = typeof(MySql.Data.Types.MySqlGeometry);
                    else
                        type = typeof(SqlGeometry);
                }
                else
                    type = Type.GetType(GetType(col.TypeName));
                listColums.Add(new DataColumn(col.ColumnName, type));
            }
            dt.Columns.AddRange(listColums.ToArray());
            return dt;
        }

        /// <summary>
        /// Maps a SQL type name, ignoring case, to a .NET type name. Example: "BIGINT" gives
        /// "System.Int64" and "nvarchar" gives "System.String".
        /// </summary>
        private string GetType(string strType)
        {
            string result = string.Empty;
            switch (strType.ToLower())
            {
                case "float":
                    result = "System.Double";
                    break;
                case "varchar":
                case "nvarchar":
                case "text":
                case "longtext":
                case "tinytext":
                case "varchar2":
                    result = "System.String";
                    break;
                case "int":
                case "smallint":
                    result = "System.Int32";
                    break;
                case "long":
                case "bigint":
                    result = "System.Int64";
                    break;
                case "numeric":
                case "decimal":
                case "real":
                case "number":
                    result = "System.Decimal";
                    break;
                case "bit":
                    result = "System.Boolean";
                    break;
                case "timestamp":
                case "datetime":
                case "date":
                    result = "System.DateTime";
                    break;
                case "blob":
                   
                    result = "System.Byte[]";
                    break;

                default:

                    // Unknown names are returned unchanged, so a full .NET name such as
                    // "System.Guid" still resolves in Type.GetType.
                    result = strType;

                    break;
            }
            return result;
        }




        #endregion 通用方法

    }
}
