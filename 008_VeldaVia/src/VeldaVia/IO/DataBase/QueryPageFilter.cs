using System;
using System.Globalization;
using Newtonsoft.Json;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 分页查询条件: table, filters, order, returned fields and paging of one query.
    /// </summary>
    [Serializable, JsonObject("PageFilter")]
    public class QueryPageFilter
    {
        public string TableName { get; set; }
        [JsonConverter(typeof(App.Json.Collections.QueryFilterArrayConverter))]
        public QueryFilterBase[] Filters { get; set; }
        public SQLAndOr FilterAndOrType { get; set; }
        public string[] OrderFieldNames { get; set; }
        public SQLOrderBy OrderByType { get; set; }
        public string[] ReturnFieldNames { get; set; }
        /// <summary>
        /// With IsPage, PageIndex counts from 1.
        /// </summary>
        public bool IsPage { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Only the total count is wanted, no rows.
        /// </summary>
        public bool IsReturnCount { get; set; }
        /// <summary>
        /// Only the first row is wanted.
        /// </summary>
        public bool IsReturnFirst { get; set; }
        public bool IsConvertPart { get; set; }

        /// <summary>
        /// A filter on every row of the table, not paged.
        /// </summary>
        public static QueryPageFilter Create(string tableName)
        {
            return new QueryPageFilter { TableName = tableName };
        }

        /// <summary>
        /// True for a number written as a string.
        /// </summary>
        public static bool IsNumeric(object value)
        {
            decimal number;
            return value is string && decimal.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>
        /// True for a value of an enum type.
        /// </summary>
        public static bool IsEnumType(object value)
        {
            return value != null && value.GetType().IsEnum;
        }
    }
}
