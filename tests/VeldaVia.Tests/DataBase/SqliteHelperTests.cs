using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VeldaVia.IO.DataBase;
using Xunit;

namespace VeldaVia.Tests
{
    /// <summary>
    /// A table row for the helpers' model conversion: the type's name is the table's, and its
    /// namespace is its assembly's name, as the helpers look models up.
    /// </summary>
    public class DbRoad
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public double Length { get; set; }
    }
}

namespace VeldaVia.Tests.DataBase
{
    public class SqliteHelperTests : IDisposable
    {
        private readonly string path = Path.GetTempFileName();
        private readonly DataClassHelperBase helper;

        public SqliteHelperTests()
        {
            helper = (DataClassHelperBase)SqlHelperFactory.GetSqlDataClassHelper(SqlProviderType.Sqlite, "Data Source=" + path, "VeldaVia.Tests");
            helper.ExecuteSqlList(new List<string> { "create table DbRoad (Id integer primary key, Name varchar(50) not null, Length float)" });
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void ListsDatabaseTablesAndColumns()
        {
            Assert.Contains("DbRoad", helper.GetTableNames());
            List<Column> columns = helper.GetColumnsFromTable("DbRoad");
            Assert.Equal(new[] { "Id", "Name", "Length" }, columns.Select(c => c.ColumnName));
            Assert.Equal(new[] { "INTEGER", "varchar(50)", "float" }, columns.Select(c => c.TypeName));
            Assert.Equal(new[] { true, false, true }, columns.Select(c => c.IsNull));
            Assert.All(columns, c => Assert.Equal("DbRoad", c.TableName));
        }

        [Fact]
        public void UpdateObjects_InsertsThenReplacesRowsByKey()
        {
            helper.UpdateObjects(new object[] { new DbRoad { Id = 1, Name = "Ring", Length = 2.5 }, new DbRoad { Id = 2, Name = "Bridge", Length = 1 } });
            helper.UpdateObjects(new object[] { new DbRoad { Id = 1, Name = "O'Neil Street", Length = 3 } });

            var rows = helper.ExecuteSqlToDataTable("select Id, Name, Length from DbRoad order by Id").Rows;
            Assert.Equal(2, rows.Count);
            Assert.Equal("O'Neil Street", rows[0]["Name"]);
            Assert.Equal(3.0, rows[0]["Length"]);
            Assert.Equal("Bridge", rows[1]["Name"]);
        }

        [Fact]
        public void DeleteObjects_RemovesRowsByPrimaryKey()
        {
            helper.UpdateObjects(new object[] { new DbRoad { Id = 1, Name = "Ring", Length = 2.5 }, new DbRoad { Id = 2, Name = "Bridge", Length = 1 } });
            helper.DeleteObjects<DbRoad>(new object[] { 1L });

            var rows = helper.ExecuteSqlToDataTable("select Id from DbRoad").Rows;
            Assert.Equal(1, rows.Count);
            Assert.Equal(2L, rows[0]["Id"]);
            Assert.True(helper.GetColumnsFromTable("DbRoad")[0].IsPrimaryKey);
        }

        [Fact]
        public void GetQueryResult_GivesOnePageOfModelsAndTheTotalCount()
        {
            helper.UpdateObjects(Enumerable.Range(1, 7).Select(i => (object)new DbRoad { Id = i, Name = "Road " + i, Length = i }).ToArray());
            QueryPageFilter filter = QueryPageFilter.Create("DbRoad");
            filter.Filters = new QueryFilterBase[] { new QueryFilter { FieldName = "Length", Sign = SQLSign.MoreThan, Value = 1.5 } };
            filter.OrderFieldNames = new[] { "Id" };
            filter.OrderByType = SQLOrderBy.Desc;
            filter.IsPage = true;
            filter.PageSize = 2;
            filter.PageIndex = 2;

            QueryFilterResult result = helper.GetQueryResult(filter);

            Assert.Equal(6, result.TotalCount);
            Assert.Equal(new long[] { 5, 4 }, result.Result.Cast<DbRoad>().Select(r => r.Id));
            Assert.Equal("Road 5", ((DbRoad)result.Result[0]).Name);

            filter.IsReturnCount = true;
            result = helper.GetQueryResult(filter);
            Assert.Equal(6, result.TotalCount);
            Assert.Null(result.Result);
        }

        [Fact]
        public void GetQueryResultDic_JoinsLikeInAndGroupedFilters()
        {
            helper.UpdateObjects(new object[]
            {
                new DbRoad { Id = 1, Name = "O'Neil Street", Length = 1 },
                new DbRoad { Id = 2, Name = "Bridge", Length = 2 },
                new DbRoad { Id = 3, Name = "Ring", Length = 5 },
                new DbRoad { Id = 4, Name = "Ring'", Length = 6 }
            });
            QueryPageFilter filter = QueryPageFilter.Create("DbRoad");
            filter.Filters = new QueryFilterBase[]
            {
                new QueryFilter { FieldName = "Name", Sign = SQLSign.NotIn, Value = "Bridge;Ring'" },
                new AndOrQueryFilter
                {
                    FilterAndOrType = SQLAndOr.Or,
                    Filters = new QueryFilterBase[]
                    {
                        new QueryFilter { FieldName = "Name", Sign = SQLSign.Like, Value = "'Neil" },
                        new QueryFilter { FieldName = "Length", Sign = SQLSign.MoreEqualThan, Value = "5" }
                    }
                }
            };
            filter.ReturnFieldNames = new[] { "Id" };
            filter.OrderFieldNames = new[] { "Id" };

            QueryFilterResultDic result = helper.GetQueryResultDic(filter);

            Assert.Equal(2, result.TotalCount);
            Assert.Equal(new object[] { 1L, 3L }, result.Result.Select(r => r["Id"]));
        }
    }
}
