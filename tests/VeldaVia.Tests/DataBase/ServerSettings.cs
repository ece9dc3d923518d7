using System;

namespace VeldaVia.Tests.DataBase
{
    /// <summary>
    /// Connection strings of the test servers that .ci/databases.sh sets up on 127.0.0.1; the
    /// environment variables VELDAVIA_MYSQL and VELDAVIA_PGSQL point the tests elsewhere.
    /// </summary>
    internal static class ServerSettings
    {
        internal static string MySql
        {
            get { return Environment.GetEnvironmentVariable("VELDAVIA_MYSQL") ?? "Server=127.0.0.1;Port=3306;Database=veldavia_test;Uid=veldavia;Pwd=veldavia;SslMode=None"; }
        }

        internal static string PostgreSql
        {
            get { return Environment.GetEnvironmentVariable("VELDAVIA_PGSQL") ?? "Host=127.0.0.1;Port=5432;Database=veldavia_test;Username=veldavia;Password=veldavia"; }
        }
    }
}
