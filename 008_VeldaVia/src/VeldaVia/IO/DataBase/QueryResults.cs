using System.Collections.Generic;
using System.Data;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 查询结果 as the helpers read it: the rows (none when only the count was asked) and the total count.
    /// </summary>
    internal class FilterQueryResult
    {
        public DataTable Result { get; set; }
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// 查询结果: the rows as model objects and the total count of the filter.
    /// </summary>
    public class QueryFilterResult
    {
        public string TableName { get; set; }
        public int TotalCount { get; set; }
        public object[] Result { get; set; }
    }

    /// <summary>
    /// 查询结果: the rows as field-name/value dictionaries and the total count of the filter.
    /// </summary>
    public class QueryFilterResultDic
    {
        public string TableName { get; set; }
        public int TotalCount { get; set; }
        public Dictionary<string, object>[] Result { get; set; }
    }

    /// <summary>
    /// SQL 查询: Value is the SQL text, a composite format string for the arguments; the rows become
    /// models of NameSpaceName.ModelName.
    /// </summary>
    public class SqlModel
    {
        public string Value { get; set; }
        public string NameSpaceName { get; set; }
        public string ModelName { get; set; }
    }
}
