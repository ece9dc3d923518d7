using System;
using System.Collections.Generic;
using System.Data.Common;
using VeldaVia.IO.DataBase;
using Xunit;

namespace VeldaVia.Tests.DataBase
{
    /// <summary>
    /// The MySQL helper against the MariaDB test server. Its table and column listings run on hidden
    /// SQL text and are not tried here.
    /// </summary>
    public class MySqlHelperTests
    {
        private readonly DataClassHelperBase helper;

        public MySqlHelperTests()
        {
            // No model types are converted here, so the third argument is empty.
            helper = (DataClassHelperBase)SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.MySqlClient, ServerSettings.MySql, "");
            // xUnit builds a new instance for each test, so every test starts on a freshly
            // created, empty table. The rollback test depends on that.
            helper.ExecuteSqlList(new List<string>
            {
                "drop table if exists db_road",
                "create table db_road (id int primary key, name varchar(50), length float, made datetime, shape blob)"
            });
        }

        [Fact]
        public void BatchInsert_LoadsRowsThatAQueryReadsBack()
        {
            var columns = new List<Column>
            {
                new Column { ColumnName = "id", TypeName = "int", IsPrimaryKey = true },
                new Column { ColumnName = "name", TypeName = "varchar" },
                new Column { ColumnName = "length", TypeName = "float" },
                new Column { ColumnName = "made", TypeName = "datetime" },
                new Column { ColumnName = "shape", TypeName = "blob" }
            };
            // Row 1 carries a tab, quote and backslash in its text and bytes 0, 9, 10 and 92 in
            // its blob; they must come back unchanged. Rows 2 and 3 leave columns out.
            helper.BatchInsert("db_road", columns, new[]
            {
                new Dictionary<string, object> { { "id", 1 }, { "name", "Ring\tO'Neil \\ Street" }, { "length", 2.5 }, { "made", new DateTime(2020, 5, 17, 8, 30, 0) }, { "shape", new byte[] { 0, 9, 10, 92, 255 } } },
                new Dictionary<string, object> { { "id", 2 }, { "name", "Bridge" }, { "length", 1.0 } },
                new Dictionary<string, object> { { "id", 3 }, { "length", 4.0 } }
            });

            // {0} becomes 1.5, which drops row 2 with length 1.0.
            Dictionary<string, object>[] rows = helper.GetQueryStatResult(new SqlModel { Value = "select id, name, made, shape from db_road where length > {0} order by id" }, 1.5);

            Assert.Equal(2, rows.Length);
            Assert.Equal("Ring\tO'Neil \\ Street", rows[0]["name"]);
            Assert.Equal(new DateTime(2020, 5, 17, 8, 30, 0), rows[0]["made"]);
            Assert.Equal(new byte[] { 0, 9, 10, 92, 255 }, rows[0]["shape"]);
            Assert.Equal(3, rows[1]["id"]);
            // Row 3 was given no name and reads back "", but its missing datetime reads back null.
            Assert.Equal("", rows[1]["name"]);
            Assert.Null(rows[1]["made"]);
        }

        [Fact]
        public void ExecuteSqlList_RollsBackTheWholeListWhenOneStatementFails()
        {
            var list = new List<string> { "insert into db_road (id, name) values (9, 'kept?')", "insert into db_missing values (1)" };
            Assert.ThrowsAny<DbException>(() => helper.ExecuteSqlList(list));
            // The first insert had succeeded, so an empty table shows it was rolled back with the
            // failing one.
            Assert.Equal(0, helper.ExecuteSqlToDataTable("select * from db_road").Rows.Count);
        }
    }
}
