using System.Collections.Generic;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 动态操作数据库接口: what the readers and writers call on the helper SqlHelperFactory hands out.
    /// </summary>
    public interface IDataClassHelper
    {
        Dictionary<string, string> DataBaseKyFieldTableDic { get; }
        Dictionary<string, Dictionary<string, string>> DicTableToTableNameFields { get; }
        List<string> GetDBNames();
        List<string> GetTableNames();
        List<Column> GetColumnsFromTable(string tableName);
        QueryFilterResult GetQueryResult(QueryPageFilter filter);
        Dictionary<string, object>[] GetQueryResultN(QueryPageFilter filter);
        void UpdateSystemTable(string tableName, List<Column> colomns);
        /// <summary>
        /// isconvertPart defaults to false; C# compiles that default into each caller, so changing
        /// it means rebuilding the callers.
        /// </summary>
        void UpdateObjects(string tableName, Dictionary<string, object>[] dicList, bool isconvertPart = false);
        void BatchInsert(string TableName, List<Column> cols, Dictionary<string, object>[] dicList);
    }
}
