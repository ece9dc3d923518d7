/*
 * Turns one named field and its value into SQL text. QuotedName quotes the field name in the
 * provider's style, and SqlLiteral renders the value as a literal chosen by its runtime type.
 * ComparisonSql joins the two into an equality test, or into IS NULL when the literal is null.
 */
using System;
using VeldaVia.IO.DataBase;
using App.Geometry;
using App.Extensions;

namespace SqlValueFormatting
{
    class SqlValueLiteral
    {
        /// <summary>
        /// Selects the quoting style; the constructor overwrites it, defaulting to SqlClient.
        /// </summary>
        public SqlProviderType ProviderType=SqlProviderType.SqlClient;

        private object m_Value;
        private string m_FdHeader;


        public SqlValueLiteral(string fdHeader, object value, SqlProviderType spt = SqlProviderType.SqlClient)
        {
            m_FdHeader = fdHeader;
            m_Value = value;
            ProviderType = spt;
        }

        /// <summary>
        /// A null header is treated as empty, and the closing quote character is doubled. For
        /// example, a]b becomes [a]]b] for SQL Server; MySQL uses backticks and PostgreSQL uses
        /// double quotes.
        /// </summary>
        public string QuotedName()
            {
                string header = m_FdHeader ?? string.Empty;
                if (ProviderType == SqlProviderType.MySqlClient)
                {
                    return string.Format("`{0}`", header.Replace("`", "``"));
                }
                else if (ProviderType == SqlProviderType.PostgreSqlClient)
                {
                    return string.Format("\"{0}\"", header.Replace("\"", "\"\""));
                }
                else
                {
                    return string.Format("[{0}]", header.Replace("]", "]]"));
                }
            }

        public string FdHeader
        {
            get
            {
                return m_FdHeader;
            }
        }

        /// <summary>
        /// Strings are wrapped in single quotes with embedded quotes doubled, so O'Neil gives
        /// 'O''Neil'. A string that IsEnumType accepts throws instead.
        /// </summary>
        public string SqlLiteral()
            {
                if(m_Value is string)
                {
                    //如果是枚举数据格式，直接返回值
                    if (QueryPageFilter.IsEnumType(m_Value))
                    {
                        throw new Exception("不能使用LIKE条件语句进行黄河的查询！");
                    }

                    string temp = m_Value.ToString();

                    if(temp.IndexOf("'")>-1)
                    {
                        temp=temp.Replace("'", "''");                        
                    }
                    return string.Format("'{0}'", temp);
                }
                else if (m_Value is DBNull)
                {
                    // Both DBNull and null give a null literal, which ComparisonSql turns into IS
                    // NULL.
                    return null;
                }
                else if (m_Value is DateTime || m_Value is Guid)
                {
                    // DateTime and Guid are quoted using ToString, so the date text follows the
                    // current culture.
                    return string.Format("'{0}'", m_Value.ToString());
                }
                else if (m_Value is CoordinateGeometry)
                {
                    CoordinateGeometry temp = m_Value as CoordinateGeometry;
                    string strVal = "(" + temp.ToWhereString() + ")";

                    return strVal;
                }
                else if (m_Value is MySql.Data.Types.MySqlGeometry)
                {
                    return string.Format("'{0}'", m_Value.ToString());
                }
                else if (m_Value is MyGeometry)
                {
                    // MyGeometry becomes GeomFromText for MySQL and PostgreSQL and
                    // geometry::STGeomFromText with the SRID otherwise. Quotes in the WKT are
                    // doubled, and a null WKT becomes empty.
                    if (ProviderType == SqlProviderType.MySqlClient || ProviderType == SqlProviderType.PostgreSqlClient)
                    {
                        MyGeometry geom = m_Value as MyGeometry;
                        return string.Format("GeomFromText('{0}')", (geom.WKT ?? string.Empty).Replace("'", "''"));
                    }
                    else
                    {
                        MyGeometry geom = m_Value as MyGeometry;
                        return string.Format("geometry::STGeomFromText('{0}',{1})", (geom.WKT ?? string.Empty).Replace("'", "''"), geom.SRID);
                    }
                }
                else if (m_Value is bool)
                {
                    // Booleans are written as 1 or 0.
                    return (bool)m_Value?1.ToString(): 0.ToString();
                }
                else if (m_Value == null)
                    return null;

                // Any other type, such as a number, falls through to an unquoted ToString.
                return m_Value.ToString();
            }

        public string ComparisonSql()
        {
            // For example, header Name with the value x gives [Name]='x' under SqlClient.
            if (SqlLiteral() == null)
                return string.Format("{0} IS NULL", QuotedName());
            else
                return string.Format("{0}={1}", QuotedName(), SqlLiteral());
        }
    }
}
