using VeldaVia.IO;
using VeldaVia.IO.Format;
using VeldaVia.Tests.DataBase;
using Xunit;

namespace VeldaVia.Tests.IO
{
    /// <summary>
    /// The database formats against the MariaDB and PostgreSQL test servers. Listing, reading and writing
    /// layers go through the DataBase helpers' hidden SQL text and stop there; what runs is tried here.
    /// </summary>
    public class DatabaseFormatTests
    {
        private static void ConnectsAndNamesTheDatabase(DatabaseFormatModel format, string connStr)
        {
            Assert.True(format.TestConnection(connStr, out string errMsg));
            Assert.Equal("", errMsg);
            Assert.Equal("veldavia_test", format.ReadDatabaseName(connStr));

            Assert.False(format.TestConnection(connStr + ";Password=wrong", out errMsg));
            Assert.NotEmpty(errMsg);
        }

        [Fact]
        public void MySql_ConnectsAndNamesTheDatabase()
        {
            ConnectsAndNamesTheDatabase((DatabaseFormatModel)FileFormatModel.GetFormat(DatabaseType.MySQL.ToString()), ServerSettings.MySql);
        }

        [Fact]
        public void PostgreSql_ConnectsAndNamesTheDatabase()
        {
            ConnectsAndNamesTheDatabase(new PostgreSqlFormatModel("public"), ServerSettings.PostgreSql);
        }

        // No SQL Server runs here: the format hands the connection test to its reader, which reports the
        // driver's refusal.
        [Fact]
        public void SqlServer_ReportsAServerThatDoesNotAnswer()
        {
            var sqlServer = (DatabaseFormatModel)FileFormatModel.GetFormat(DatabaseType.SQLServer.ToString());

            Assert.False(sqlServer.TestConnection("Data Source=127.0.0.1,1;Initial Catalog=gis;User ID=sa;Password=x;Connect Timeout=2", out string errMsg));
            Assert.NotEmpty(errMsg);
        }
    }
}
