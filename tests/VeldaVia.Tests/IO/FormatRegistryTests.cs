using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class FormatRegistryTests
    {
        [Fact]
        public void Formats_AreFoundByExtensionOrDatabaseName()
        {
            // ".json" and ".GeoJSON" map to different models, and the mixed-case extension is
            // still found.
            Assert.IsType<GeoJSONFormatModel>(FileFormatModel.GetFormat(".json"));
            Assert.IsType<GeoJSONExtFormatModel>(FileFormatModel.GetFormat(".GeoJSON"));
            Assert.IsType<DATFormatModel>(FileFormatModel.GetFormat(".dat"));
            Assert.IsType<DXFFormatModel>(FileFormatModel.GetFormat(".dxf"));
            Assert.IsType<TifFormatModel>(FileFormatModel.GetFormat(".tif"));
            // ClientCommon looks the databases up by DatabaseType name.
            Assert.IsType<MySqlFormatModel>(FileFormatModel.GetFormat(VeldaVia.IO.DatabaseType.MySQL.ToString()));
            Assert.IsType<PostgreSqlFormatModel>(FileFormatModel.GetFormat(VeldaVia.IO.DatabaseType.PostgreSQL.ToString()));
            Assert.IsType<SqlServerFormatModel>(FileFormatModel.GetFormat(VeldaVia.IO.DatabaseType.SQLServer.ToString()));
            // An unknown extension gives null rather than an exception.
            Assert.Null(FileFormatModel.GetFormat(".xyz"));
            Assert.Equal("CSV", FileFormatModel.GetName(".csv"));
        }

        [Fact]
        public void FilterString_ListsAllExtensionsThenOnePairPerFormat()
        {
            var formats = new IFileFormat[] { FileFormatModel.GetFormat(".txt"), FileFormatModel.GetFormat(".csv") };

            // Entries are label|pattern pairs. Both summary entries join every extension with ";",
            // then each format adds NAME(.ext)|*.ext.
            Assert.Equal("所有支持格式|*.txt;*.csv|所有格式|*.txt;*.csv|TXT(.txt)|*.txt|CSV(.csv)|*.csv",
                FileFormatModel.GetFilterString(formats));
            Assert.Equal("所有支持格式|所有格式||", FileFormatModel.GetFilterString(new IFileFormat[0]));
        }
    }
}
