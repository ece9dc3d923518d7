using System.Data;
using System.Linq;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using Xunit;

namespace VeldaVia.Tests.IO
{
    public class ExcelTests : IoTestFiles
    {
        private static readonly GeometryFactory Factory = new GeometryFactory();

        /// <summary>
        /// NAME and DEPTH are declared as fields so the writer has a column for each.
        /// </summary>
        private static FeatureLayer Wells(params NetTopologySuite.Features.IFeature[] features)
        {
            FeatureLayer layer = NewLayer("wells", features);
            layer.AddField(DbaseFieldDescriptor.GetDbaseField("NAME", typeof(string)));
            layer.AddField(DbaseFieldDescriptor.GetDbaseField("DEPTH", typeof(double)));
            return layer;
        }

        // The table has NO, X, Y, Z and one column per field; read back, each row is a numbered point.
        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void PointTable_WriteThenRead_GivesNumberedPointsWithAttributes(string extension)
        {
            // The first point is 2D and the second has Z 44, so both a missing and a present Z are
            // tried.
            FeatureLayer wells = Wells(
                NewFeature(Factory.CreatePoint(new Coordinate(116.25, 39.5)), "NAME", "一号井", "DEPTH", 12.5),
                NewFeature(Factory.CreatePoint(new CoordinateZ(116.75, 40.125, 44)), "NAME", "Well 2", "DEPTH", 8.0));
            string path = PathOf("wells" + extension);

            Assert.True(FileFormatModel.GetFormat(extension).Write(path, wells));
            FeatureLayerCollection read = FileFormatModel.GetFormat(extension).Read(path);

            FeatureLayer points = Assert.Single(read.FeatureLayers);
            Assert.Equal("wells", points.LayerName);
            // No is numbered from 1 as text by the writer; it was never an attribute of the layer.
            Assert.Equal(new[] { "1", "2" }, points.Features.Select(f => f.Attributes["No"]));
            // The 2D point reads back with Z 0.
            Assert.Equal(new[] { 116.25, 39.5, 0 }, XYZ(points.Features[0].Geometry.Coordinate));
            Assert.Equal(new[] { 116.75, 40.125, 44 }, XYZ(points.Features[1].Geometry.Coordinate));
            Assert.Equal("一号井", points.Features[0].Attributes["NAME"]);
            // DEPTH 8.0 comes back as the text "8", so a double does not keep its type through the
            // table.
            Assert.Equal("8", points.Features[1].Attributes["DEPTH"]);
        }

        // Saving a collection to a spreadsheet writes its fields and the geometry as WKT.
        [Theory]
        [InlineData(".xls")]
        [InlineData(".xlsx")]
        public void ExportFile_WritesTheFieldsAndAWktColumn(string extension)
        {
            var collection = new FeatureLayerCollection();
            var road = Factory.CreateLineString(new[] { new Coordinate(116.5, 39.25), new Coordinate(117, 40) });
            collection.FeatureLayers.Add(Wells(NewFeature(road, "NAME", "G1", "DEPTH", 1.5)));
            string path = PathOf("roads" + extension);

            Assert.True(collection.ExportFile(path));

            DataTable table;
            using (var excel = new ExcelHelper(path))
                table = excel.ExcelToDataTable();
            // SDE_GEOMETRY holds the WKT and comes after the layer's own fields.
            Assert.Equal(new[] { "NAME", "DEPTH", "SDE_GEOMETRY" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal("G1", table.Rows[0]["NAME"]);
            // Exact equality: the WKT must carry the coordinates unchanged, 116.5 and 39.25
            // included.
            Assert.True(new WKTReader().Read((string)table.Rows[0]["SDE_GEOMETRY"]).EqualsExact(road));
        }

        // Written to a folder, each layer gets its own table, with no blank row after its last line.
        [Fact]
        public void LineLayersWrittenToAFolder_EndWithTheirLastVertex()
        {
            var collection = new FeatureLayerCollection();
            collection.FeatureLayers.Add(NewLayer("a", NewFeature(Factory.CreateLineString(new[] { new Coordinate(0, 0), new Coordinate(1, 1) }))));
            collection.FeatureLayers.Add(NewLayer("b", NewFeature(Factory.CreateLineString(new[] { new Coordinate(2, 2), new Coordinate(3, 3) }))));

            // Given a folder, the writer makes one file per layer, named after it: a.xlsx and
            // b.xlsx.
            Assert.True(FileFormatModel.GetFormat(".xlsx").Write(Folder, collection));

            foreach (string name in new[] { "a", "b" })
                using (var excel = new ExcelHelper(PathOf(name + ".xlsx")))
                    Assert.Equal(2, excel.ExcelToDataTable().Rows.Count);
        }

        // A multipoint's rows are followed by an empty row that the reader skips; later rows, and a row
        // repeating an earlier point, keep their own attributes.
        [Fact]
        public void ReadPoints_KeepTheAttributesOfTheirOwnRows()
        {
            FeatureLayer wells = Wells(
                NewFeature(Factory.CreateMultiPointFromCoords(new[] { new Coordinate(1, 1), new Coordinate(2, 2) }), "NAME", "pair", "DEPTH", 1.0),
                NewFeature(Factory.CreateMultiPointFromCoords(new[] { new Coordinate(1, 1) }), "NAME", "single", "DEPTH", 2.0));
            string path = PathOf("wells.xlsx");
            Assert.True(FileFormatModel.GetFormat(".xlsx").Write(path, wells));

            FeatureLayer points = FileFormatModel.GetFormat(".xlsx").Read(path).FeatureLayers[0];

            // The pair gives rows for x 1 and 2. The blank row after it is skipped, and the single
            // point repeats x 1.
            Assert.Equal(new[] { 1.0, 2.0, 1.0 }, points.Features.Select(f => f.Geometry.Coordinate.X));
            // The repeated point (1,1) keeps "single", not the "pair" of the earlier row at the
            // same place.
            Assert.Equal(new[] { "pair", "pair", "single" }, points.Features.Select(f => f.Attributes["NAME"]));
        }
    }
}
