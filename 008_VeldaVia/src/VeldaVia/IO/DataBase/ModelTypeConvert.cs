using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 模型转换: model objects to table rows (the table is the model's type name) and rows back to
    /// models of the type NameSpace.TableName in the assembly of that namespace's name.
    /// </summary>
    public static class ModelTypeConvert<T>
    {
        /// <summary>
        /// One SqlTableInfo per model, its fields from the model's public properties; with isPart, a
        /// property whose value is null is left out, so the row keeps what it holds there.
        /// </summary>
        public static SqlTableInfo[] GetSqlList(object[] models, Dictionary<string, string> keyFieldByTable, bool isPart = false)
        {
            List<SqlTableInfo> tables = new List<SqlTableInfo>();
            foreach (object model in models)
            {
                Type type = model.GetType();
                SqlTableInfo table = new SqlTableInfo { TableName = type.Name, BaseType = type, Fields = new Dictionary<string, object>() };
                if (keyFieldByTable != null && keyFieldByTable.ContainsKey(type.Name))
                    table.KeyFieldName = keyFieldByTable[type.Name];
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!property.CanRead || property.GetIndexParameters().Length > 0)
                        continue;
                    object value = property.GetValue(model, null);
                    if (isPart && value == null)
                        continue;
                    table.Fields.Add(property.Name, value);
                }
                tables.Add(table);
            }
            return tables.ToArray();
        }

        /// <summary>
        /// One model per row; each column sets the property of its name (any case), NULL leaves it unset.
        /// The rows carry only the queried columns, so isPart changes nothing here.
        /// </summary>
        public static IList<T> ConvertToModelFromType(string nameSpace, string typeName, DataTable table, bool isPart)
        {
            Type type = Type.GetType(nameSpace + "." + typeName + "," + nameSpace, true);
            List<T> models = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                object model = Activator.CreateInstance(type);
                foreach (DataColumn column in table.Columns)
                {
                    PropertyInfo property = type.GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    object value = row[column];
                    if (property == null || !property.CanWrite || value == DBNull.Value)
                        continue;
                    Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    if (!target.IsInstanceOfType(value))
                        value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    property.SetValue(model, value, null);
                }
                models.Add((T)model);
            }
            return models;
        }
    }
}
