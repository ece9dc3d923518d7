/*
 * Builds SQL statement text for one table, quoting the table name by provider: backticks for
 * MySqlClient, bare for PostgreSqlClient and square brackets otherwise. Callers name the table in
 * the constructor, set a table column and key and value columns, and add named values with
 * AddColumn. The Build methods walk that list in insertion order, set the key or value column
 * aside and append it last. GenerateScript picks a layout by providerType: an IF NOT EXISTS block
 * with an ELSE branch for SqlClient, the UPDATE text plus IF NOT FOUND blocks for
 * PostgreSqlClient, and REPLACE INTO for MySqlClient and Sqlite. Two static helpers clean a name
 * and embed it in a SpatialViewRegister statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VeldaVia.IO.DataBase;

namespace App.Scripting
{
    class ScriptGenerator
    {
        /// <summary>
        /// Set this before calling AddColumn, because each literal keeps the provider it had when
        /// it was added, while the Build methods read the current value to quote the table name.
        /// </summary>
        public SqlProviderType providerType;
        private ArrayList columns;
        /// <summary>
        /// Stays null until SetTableColumn is called; GenerateScript checks for that, but the
        /// create, insert, drop and text methods use it directly.
        /// </summary>
        private SqlValueFormatting.SqlValueLiteral tableColumn;
        /// <summary>
        /// Key and value columns are matched against list entries by QuotedName, skipped inside the
        /// loops and written once at the end.
        /// </summary>
        private SqlValueFormatting.SqlValueLiteral keyColumn;
        private SqlValueFormatting.SqlValueLiteral valueColumn;
        private string tableName;

        /// <summary>
        /// The table name is placed as given between the provider's delimiters; a delimiter inside
        /// it is not escaped.
        /// </summary>
        public ScriptGenerator(string m)
        {
            providerType = SqlProviderType.SqlClient;
            columns = new ArrayList();
            tableName = m;
        }

        public void SetTableColumn(SqlValueFormatting.SqlValueLiteral m)
        {
            tableColumn = m;
        }

        public SqlValueFormatting.SqlValueLiteral GetTableColumn()
        {
            return tableColumn;
        }

        public void SetKeyAndValueColumns(SqlValueFormatting.SqlValueLiteral m, SqlValueFormatting.SqlValueLiteral n)
        {
            keyColumn = m;
            valueColumn = n;
        }

        /// <summary>
        /// Names are not checked for duplicates, so adding the same name twice emits it twice.
        /// </summary>
        public void AddColumn(string m, object n)
        {
            columns.Add(new SqlValueFormatting.SqlValueLiteral(m, n, providerType));
        }

        /// <summary>
        /// For table Roads under SqlClient this yields "INSERT INTO [Roads] (" followed by the
        /// table column's ComparisonSql, with the parenthesis left open.
        /// </summary>
        public string BuildCreateTableScript()
        {
            StringBuilder m = new StringBuilder();
            m.Append(@"INSERT INTO ");
            if (providerType == SqlProviderType.MySqlClient)
                m.Append(@"`" + tableName + @"`");
            else if (providerType == SqlProviderType.PostgreSqlClient)
                m.Append(tableName);
            else
                m.Append(@"[" + tableName + @"]");
            m.Append(@" (");
            m.Append(tableColumn.ComparisonSql());
            return m.ToString();
        }

        public string BuildInsertScript()
        {
            StringBuilder m = new StringBuilder();
            m.Append(@" SELECT ");
            if (providerType == SqlProviderType.MySqlClient)
                m.Append(@"`" + tableName + @"`");
            else if (providerType == SqlProviderType.PostgreSqlClient)
                m.Append(tableName);
            else
                m.Append(@"[" + tableName + @"]");
            m.Append("*");
            foreach (SqlValueFormatting.SqlValueLiteral by in columns)
            {
                if (valueColumn != null && by.QuotedName() == valueColumn.QuotedName())
                    continue;
                m.Append(@", ");
                m.Append(by.ComparisonSql());
                m.Append(".*");
            }

            if (valueColumn != null)
            {
                m.Append(@", ");
                m.Append(valueColumn.ComparisonSql());
                m.Append(".*");
            }
            // Drops the final '*': with columns a and b and no value column, " SELECT [T]*, A.*,
            // B.*" becomes " SELECT [T]*, A.*, B." before FROM, where A and B are each column's
            // ComparisonSql.
            m.Remove(m.Length - 1, 1);
            m.Append(@" FROM ");
            m.Append(tableColumn.ComparisonSql());
            return m.ToString();
        }

        /// <summary>
        /// Produces " REPLACE INTO [T] (names) VALUES (literals);" with names and literals in
        /// matching order, the key column last and a null SqlLiteral written as NULL.
        /// </summary>
        public string BuildAlterTableScript()
        {
            StringBuilder m = new StringBuilder();
            m.Append(@" REPLACE INTO ");
            if (providerType == SqlProviderType.MySqlClient)
                m.Append(@"`" + tableName + @"`");
            else if (providerType == SqlProviderType.PostgreSqlClient)
                m.Append(tableName);
            else
                m.Append(@"[" + tableName + @"]");
            m.Append(" ");

            StringBuilder n = new StringBuilder();
            n.Append(@"(");
            StringBuilder o = new StringBuilder();
            o.Append(@" VALUES (");
            foreach (SqlValueFormatting.SqlValueLiteral by in columns)
            {
                if (keyColumn != null && by.QuotedName() == keyColumn.QuotedName())
                    continue;
                n.Append(@"");
                n.Append(by.QuotedName());
                n.Append(@", ");
                if (by.SqlLiteral() != null)
                    o.Append(by.SqlLiteral());
                else
                    o.Append("NULL");
                o.Append(@", ");
            }

            // With no columns and no key column the name list stays "(", and the two-character
            // Remove below then throws because the list is only one character long.
            if (keyColumn != null)
            {
                n.Append(@"");
                n.Append(keyColumn.QuotedName());
                n.Append(@", ");
                if (keyColumn.SqlLiteral() != null)
                    o.Append(keyColumn.SqlLiteral());
                else
                    o.Append("NULL");
                o.Append(@", ");
            }
            // Each Remove takes off the trailing ", " of its list.
            n.Remove(n.Length - 2, 2);
            o.Remove(o.Length - 2, 2);
            n.Append(@")");
            n.Append(@" ");
            o.Append(@")");
            m.Append(n.ToString());
            m.Append(@"");
            m.Append(o.ToString());
            m.Append(@";");
            return m.ToString();
        }

        /// <summary>
        /// Fills two buffers in step: after " FROM ", each name followed by "=@"; after " WHERE ",
        /// "=" plus the literal plus " AND ". The key column again comes last.
        /// </summary>
        public string BuildTempTableScript()
        {
            StringBuilder m = new StringBuilder();
            m.Append(@" UPDATE ");
            if (providerType == SqlProviderType.MySqlClient)
                m.Append(@"`" + tableName + @"`");
            else if (providerType == SqlProviderType.PostgreSqlClient)
                m.Append(tableName);
            else
                m.Append(@"[" + tableName + @"]");
            m.Append(@" SET ");

            StringBuilder n = new StringBuilder();
            n.Append(@" FROM ");
            StringBuilder o = new StringBuilder();
            o.Append(@" WHERE ");
            foreach (SqlValueFormatting.SqlValueLiteral by in columns)
            {
                if (keyColumn != null && by.QuotedName() == keyColumn.QuotedName())
                    continue;
                n.Append(@"");
                n.Append(by.QuotedName());
                n.Append(@"=@");
                o.Append("=");
                if (by.SqlLiteral() != null)
                    o.Append(by.SqlLiteral());
                else
                    o.Append("NULL");
                o.Append(@" AND ");
            }

            if (keyColumn != null)
            {
                n.Append(@"");
                n.Append(keyColumn.QuotedName());
                n.Append(@"=@");
                o.Append("=");
                if (keyColumn.SqlLiteral() != null)
                    o.Append(keyColumn.SqlLiteral());
                else
                    o.Append("NULL");
                o.Append(@" AND ");
            }
            // These remove the '@' after the last name and the trailing space of the last AND.
            // With no columns they trim " FROM " and " WHERE " instead, so empty input does not
            // throw here.
            n.Remove(n.Length - 1, 1);
            o.Remove(o.Length - 1, 1);
            n.Append(@" ");
            n.Append(@" ");
            o.Append(@" ");
            m.Append(n.ToString());
            m.Append(@"");
            m.Append(o.ToString());
            return m.ToString();
        }

        /// <summary>
        /// The empty Append adds nothing, so the table column's ComparisonSql follows the table
        /// name directly.
        /// </summary>
        public string BuildDropTableScript()
        {
            StringBuilder m = new StringBuilder();
            m.Append(@" SELECT COUNT(*) FROM ");
            if (providerType == SqlProviderType.MySqlClient)
                m.Append(@"`" + tableName + @"`");
            else if (providerType == SqlProviderType.PostgreSqlClient)
                m.Append(tableName);
            else
                m.Append(@"[" + tableName + @"]");
            m.Append(@"");
            m.Append(tableColumn.ComparisonSql());
            return m.ToString();
        }

        /// <summary>
        /// Throws NullReferenceException if SetTableColumn was never called.
        /// </summary>
        public string GetTableColumnText()
        {
            return GetTableColumn().ComparisonSql();
        }

        /// <summary>
        /// Static, but it reads the instance's private column list. Any provider outside the four
        /// handled gets null.
        /// </summary>
        public static string GenerateScript(ScriptGenerator m)
        {
            StringBuilder n = new StringBuilder();
            if (m.providerType == SqlProviderType.SqlClient)
            {
                // Without a table column, only the UPDATE text is returned, because the create and
                // insert parts need that column.
                if (m.GetTableColumn() == null)
                    return m.BuildTempTableScript();
                n.Append(@"IF NOT EXISTS (");
                n.Append(Environment.NewLine);
                n.Append(m.BuildCreateTableScript());
                n.Append(Environment.NewLine);
                // The verbatim literal yields a double quote, a closing parenthesis and a
                // semicolon.
                n.Append(@""");");
                n.Append(Environment.NewLine);
                n.Append(Environment.NewLine);
                n.Append(m.BuildInsertScript());
                n.Append(Environment.NewLine);
                n.Append(Environment.NewLine);
                n.Append(@"ELSE ");
                n.Append(Environment.NewLine);
                n.Append(m.BuildTempTableScript());
                n.Append(Environment.NewLine);
                return n.ToString();
            }
            else if (m.providerType == SqlProviderType.PostgreSqlClient)
            {
                if (m.GetTableColumn() == null)
                    return m.BuildTempTableScript();
                n.Append(m.BuildTempTableScript());
                // Uses the table column's QuotedName on both sides, for example " WHERE q=@q;".
                n.Append(String.Format(@" WHERE {0}=@{0};", m.GetTableColumn().QuotedName()));
                foreach (SqlValueFormatting.SqlValueLiteral by in m.columns)
                {
                    n.Append(@" 
IF NOT FOUND THEN ");
                    n.Append(by.ComparisonSql());
                    n.Append(@"; 
END IF;");
                }
                // Removes the final ';' of the last END IF block, or of the WHERE clause when the
                // list is empty, before " END;$$" closes the text.
                n.Remove(n.Length - 1, 1);
                n.Append(@" END;$$");
                return n.ToString();
            }
            else if (m.providerType == SqlProviderType.MySqlClient || m.providerType == SqlProviderType.Sqlite)
            {
                // MySqlClient and Sqlite share the REPLACE INTO form, followed by a newline.
                n.Append(m.BuildAlterTableScript());
                n.Append(Environment.NewLine);
                return n.ToString();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Parentheses are stripped only when both kinds appear, then single quotes are doubled for
        /// the quoted literal: "it's(2)" becomes "it''s2", while "a(b" keeps its parenthesis.
        /// </summary>
        public static string NormalizeNameForMySql(string m)
        {
            string n = m;
            if (n.Contains("(") && n.Contains(")"))
            {
                n = n.Replace(@"(", "");
                n = n.Replace(@")", "");
            }
            n = n.Replace(@"'", @"''");
            return @"INSERT INTO [SpatialViewRegister] VALUES (SCHEMA_NAME(), '" + n + @"')";
        }

        /// <summary>
        /// Cleans the name the same way as NormalizeNameForMySql, then wraps it in a DELETE that
        /// matches the current schema and that name.
        /// </summary>
        public static string NormalizeNameForSqlServer(string m)
        {
            string n = m;
            if (n.Contains("(") && n.Contains(")"))
            {
                n = n.Replace(@"(", "");
                n = n.Replace(@")", "");
            }
            n = n.Replace(@"'", @"''");
            return @"DELETE FROM [SpatialViewRegister] WHERE [table_schema] = schema_name() AND [table_name] = '" + n + "'";
        }
    }
}
