/*
 * Plain data holder that pairs a table name and key field name with string-keyed field values and
 * a Type.
 */
using System;
using System.Collections.Generic;

namespace VeldaVia.IO.DataBase
{
    public class SqlTableInfo
    {
        public string TableName { get; set; }
        public string KeyFieldName { get; set; }
        public Dictionary<string, object> Fields { get; set; }
        public Type BaseType { get; set; }
    }
}
