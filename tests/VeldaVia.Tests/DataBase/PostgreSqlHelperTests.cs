using System.Collections.Generic;
using System.Data.Common;
using VeldaVia.IO.DataBase;
using Xunit;

namespace VeldaVia.Tests.DataBase
{
    /// <summary>
    /// The PostgreSQL helper against the PostGIS test server. Its schema, table and column listings
    /// run on hidden SQL text and are not tried here.
    /// </summary>
    public class PostgreSqlHelperTests
    {
        [Fact]
        public void StoresAndReadsPostGisGeometries()
        {
            var helper = (PostgreSqlDataClassHelper)SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.PostgreSqlClient, ServerSettings.PostgreSql, "");
            // A separate connection confirms the target database is the test one before any table
            // is dropped.
            DbConnection connection = DBClassHelper.OpenConnect(ServerSettings.PostgreSql, SqlHelperFactory.GetSqlPrividerTypeName(helper.CurrProviderType));
            Assert.Equal("veldavia_test", connection.Database);
            connection.Close();

            // The statements run in order, so the update sees both inserts.
            helper.ExecuteSqlList(new List<string>
            {
                "drop table if exists db_poi",
                "create table db_poi (pkid varchar(20) primary key, name varchar(50), wkt_geom geometry(Point, 4326))",
                "insert into db_poi values ('1', 'Gate', ST_GeomFromText('POINT(116.4 39.9)', 4326))",
                "insert into db_poi values ('2', 'Tower', ST_GeomFromText('POINT(121.5 31.2)', 4326))",
                "update db_poi set name = 'North Gate' where pkid = '1'"
            });

            // 120 excludes Tower at 121.5, leaving the Gate row with its updated name.
            Dictionary<string, object>[] rows = helper.GetQueryStatResult(new SqlModel { Value = "select name, ST_AsText(wkt_geom) as wkt from db_poi where ST_X(wkt_geom) < {0}" }, 120);

            Assert.Single(rows);
            Assert.Equal("North Gate", rows[0]["name"]);
            Assert.Equal("POINT(116.4 39.9)", rows[0]["wkt"]);
        }
    }
}
