using System;
using System.Data;
using System.Data.Common;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 数据库连接与执行: opens a connection by provider name (SqlHelperFactory.GetSqlPrividerTypeName)
    /// and runs SQL text on it.
    /// </summary>
    public static class DBClassHelper
    {
        /// <summary>
        /// Opens a connection; the caller closes it.
        /// </summary>
        public static DbConnection OpenConnect(string connectionString, string providerName)
        {
            DbConnection connection = GetFactory(providerName).CreateConnection();
            connection.ConnectionString = connectionString;
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs SQL text that returns no rows; gives the number of rows affected.
        /// </summary>
        public static int Execute(string sql, DbConnection connection)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query and gives its rows as a DataTable.
        /// </summary>
        public static DataTable ExecuteQueryToDataTable(string sql, DbConnection connection)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (DbDataReader reader = command.ExecuteReader())
                {
                    DataTable table = new DataTable();
                    table.Load(reader);
                    return table;
                }
            }
        }

        private static DbProviderFactory GetFactory(string providerName)
        {
            switch (providerName)
            {
                case "MySql.Data.MySqlClient":
                    return MySql.Data.MySqlClient.MySqlClientFactory.Instance;
                case "Npgsql":
                    return Npgsql.NpgsqlFactory.Instance;
                case "System.Data.SQLite":
                    try
                    {
                        return DbProviderFactories.GetFactory(providerName);
                    }
                    catch (Exception)
                    {
                        // Mono registers its SQLite provider, over the system's libsqlite3, by this name.
                        return DbProviderFactories.GetFactory("Mono.Data.Sqlite");
                    }
                default:
                    return DbProviderFactories.GetFactory(providerName);
            }
        }
    }
}
