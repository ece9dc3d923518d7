using System;
using Newtonsoft.Json;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 比较符
    /// </summary>
    public enum SQLSign
    {
        Equal,
        NoEqual,
        LessThan,
        LessEqualThan,
        MoreThan,
        MoreEqualThan,
        Like,
        In,
        NotIn,
        IsNuLL,
        IsNotNuLL
    }

    /// <summary>
    /// 排序方式
    /// </summary>
    public enum SQLOrderBy
    {
        Asc,
        Desc
    }

    /// <summary>
    /// 条件连接方式; the name is written into the SQL text between conditions.
    /// </summary>
    public enum SQLAndOr
    {
        And,
        Or
    }

    /// <summary>
    /// 字段条件: FieldName Sign Value. In and NotIn take the values separated by ';'.
    /// </summary>
    [Serializable, JsonObject("QueryFilter")]
    public class QueryFilter : QueryFilterBase
    {
        public string FieldName { get; set; }
        public SQLSign Sign { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// 空间条件: FieldName Sign, then the geometry buffered by IsTrue (1 or 0).
    /// </summary>
    [Serializable, JsonObject("SpatialQueryFilter")]
    public class SpatialQueryFilter : QueryFilterBase
    {
        public string FieldName { get; set; }
        public string Sign { get; set; }
        public MyGeometry Geometry { get; set; }
        public bool IsTrue { get; set; }
    }

    /// <summary>
    /// 条件组: its filters joined by FilterAndOrType, in brackets.
    /// </summary>
    [Serializable, JsonObject("AndOrQueryFilter")]
    public class AndOrQueryFilter : QueryFilterBase
    {
        [JsonConverter(typeof(App.Json.Collections.QueryFilterArrayConverter))]
        public QueryFilterBase[] Filters { get; set; }
        public SQLAndOr FilterAndOrType { get; set; }
    }
}
