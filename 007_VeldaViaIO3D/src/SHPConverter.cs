/*
 * Works on a shapefile in two ways: it converts a polygon layer to 3dt output through
 * _3DTileHelper, and it edits the companion .dbf attribute table to add a height column. The
 * Convert overloads form a chain. The four-argument one swaps the source path, the three-argument
 * one records the height field name and turns exceptions into a logged false, and the override
 * checks the input, converts it and throws on a missing file or a non-polygon layer. The first
 * feature layer is read lazily and cached in featureLayer, which IsPolygonLayer and GetNumFields
 * share. Each height-column method reads every dbf row into memory, then rewrites the same file
 * with one extra column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GeoAPI.Geometries;
using VeldaVia.IO.Base;
using NetTopologySuite.IO;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// SHPConverter
    /// </summary>
    public partial class SHPConverter : FileFormat3D
    {
        /// <summary>
        /// First feature layer of filePath, loaded on first use; it must be reset whenever filePath
        /// changes, as the four-argument Convert does.
        /// </summary>
        private FeatureLayer featureLayer;
        /// <summary>
        /// Height attribute name handed to the tile helper; the one-argument constructor does not
        /// set it.
        /// </summary>
        private string _heightFieldName;
        /// <summary>
        /// SHPConverter
        /// </summary>
        /// <param name="shpFilePath">shpFilePath</param>
        public SHPConverter(string shpFilePath) : this()
        {
            this.filePath = shpFilePath;
        }

        /// <summary>
        /// SHPConverter
        /// </summary> 
        /// <param name="shpFilePath">shpFilePath</param>
        /// <param name="heightFieldName">heightFieldName</param>
        public SHPConverter(string shpFilePath, string heightFieldName) : this()
        {
            this.filePath = shpFilePath;
            this._heightFieldName = heightFieldName;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="shpFilePath">shpFilePath</param>
        /// <param name="heightFieldName">heightFieldName</param>
        /// <param name="outputFilename">outputFilename</param>
        /// <param name="exportFormatId">exportFormatId</param>
        public bool Convert(string shpFilePath, string heightFieldName, string outputFilename, string exportFormatId)
        {
            // Changing filePath here also resets the cached featureLayer.
            this.filePath = shpFilePath;
            this.featureLayer = null;
            return Convert(heightFieldName, outputFilename, exportFormatId);
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="heightFieldName">heightFieldName</param>
        /// <param name="outputFilename">outputFilename</param>
        /// <param name="exportFormatId">exportFormatId</param>
        public bool Convert(string heightFieldName, string outputFilename, string exportFormatId)
        {
            // The field name is stored on the instance before converting, so a later direct call
            // to the two-argument Convert reuses it.
            this._heightFieldName = heightFieldName;
            bool result = false;
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog($"Start convert shapefile file {this.filePath}", LogLevel.Info);
                // Exceptions thrown by the two-argument Convert, such as a missing shapefile or a
                // non-polygon layer, are logged here and the call returns false.
                result = Convert(outputFilename, exportFormatId);
                _writeLogs.AddLog($"End convert shapefile file {this.filePath}", LogLevel.Info);

            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                }
                else
                {
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 转换模型
        /// </summary>
        /// <param name="outputFilename">outputFilename</param>
        /// <param name="exportFormatId">exportFormatId</param>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // Only dotted IDs are lowercased here, but the comparison below lowercases again, so
            // "3DT" and ".3dt" both match; any other ID returns false without checking the file.
            if (exportFormatId.StartsWith(".")) //.3dt
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            if (exportFormatId.ToLower() == "3dt")
            {
                // The checks run in order: the shapefile must exist, then its first layer must be
                // a polygon layer. Either failure throws rather than returning false.
                if (File.Exists(filePath))
                {
                    if (IsPolygonLayer())
                    {
                        return _3DTileHelper.Shapefile23DTiles(this.filePath, outputFilename, this._heightFieldName);
                    }
                    else
                    {
                        throw new Exception("The feature layer is empty!");
                    }
                }
                else
                {
                    throw new FileNotFoundException("The shapefile does not exist!");
                }
            }

            return false;
        }

        /// <summary>
        /// WriteDBF
        /// </summary>
        public void WriteDBF()
        {
            // All rows are collected before a writer is opened on the same .dbf path, so reading
            // is finished before that file is written.
            string dbfFilePath = Path.ChangeExtension(this.filePath, ".dbf");
            DbaseFileReader dbaseFileReader = new DbaseFileReader(dbfFilePath);
            DbaseFileHeader dbaseHeader = dbaseFileReader.GetHeader();
            List<ArrayList> tempDataTable = new List<ArrayList>();

            foreach (var person in dbaseFileReader)
            {
                var row = person as ArrayList;
                tempDataTable.Add(row);
            }
            using (DbaseFileWriter writer = new DbaseFileWriter(dbfFilePath))
            {
                // Every row gets the value 123 in a new 20-character text column named FsweHeight.
                // The value is appended to the end of each row to match the column appended last.
                dbaseHeader.AddColumn("FsweHeight", 'C', 20, 0);
                writer.Write(dbaseHeader);
                foreach (var data in tempDataTable)
                {
                    data.Add(123);
                    writer.Write(data);
                }

                writer.WriteEndOfDbf();
                writer.Close();
            }
        }

        /// <summary>
        /// AddHeightFieldByRandomHeight
        /// </summary>
        /// <param name="heightFieldName">heightFieldName</param>
        /// <param name="randomMinHeight">randomMinHeight</param>
        /// <param name="randomMaxHeight">randomMaxHeight</param>
        public void AddHeightFieldByRandomHeight(string heightFieldName, int randomMinHeight, int randomMaxHeight)
        {
            string dbfFilePath = Path.ChangeExtension(this.filePath, ".dbf");
            DbaseFileReader dbaseFileReader = new DbaseFileReader(dbfFilePath);
            DbaseFileHeader dbaseHeader = dbaseFileReader.GetHeader();
            List<ArrayList> tempDataTable = new List<ArrayList>();

            foreach (var person in dbaseFileReader)
            {
                var row = person as ArrayList;
                tempDataTable.Add(row);
            }
            using (DbaseFileWriter writer = new DbaseFileWriter(dbfFilePath))
            {
                // A numeric column of width 18 with 3 decimals is appended, matching the value
                // appended to each row.
                dbaseHeader.AddColumn(heightFieldName, 'N', 18, 3);
                writer.Write(dbaseHeader);
                var random = new Random();
                foreach (var data in tempDataTable)
                {
                    // Random.Next excludes the upper bound, so min 10 and max 20 give whole
                    // numbers from 10 to 19; a min greater than the max throws.
                    double value = random.Next(randomMinHeight, randomMaxHeight);
                    data.Add(value);
                    writer.Write(data);
                }

                writer.WriteEndOfDbf();
                writer.Close();
            }
        }

        /// <summary>
        /// AddHeightFieldByFixHeight
        /// </summary>
        /// <param name="heightFieldName">heightFieldName</param>
        /// <param name="fixHeight">fixHeight</param>
        public void AddHeightFieldByFixHeight(string heightFieldName, double fixHeight)
        {
            string dbfFilePath = Path.ChangeExtension(this.filePath, ".dbf");
            DbaseFileReader dbaseFileReader = new DbaseFileReader(dbfFilePath);
            DbaseFileHeader dbaseHeader = dbaseFileReader.GetHeader();
            List<ArrayList> tempDataTable = new List<ArrayList>();

            foreach (var person in dbaseFileReader)
            {
                var row = person as ArrayList;
                tempDataTable.Add(row);
            }
            using (DbaseFileWriter writer = new DbaseFileWriter(dbfFilePath))
            {
                dbaseHeader.AddColumn(heightFieldName, 'N', 18, 3);
                writer.Write(dbaseHeader);
                foreach (var data in tempDataTable)
                {
                    // Every row receives the same height.
                    data.Add(fixHeight);
                    writer.Write(data);
                }

                writer.WriteEndOfDbf();
                writer.Close();
            }
        }
        /// <summary>
        /// AddHeightFieldByFloor
        /// </summary>
        /// <param name="heightFieldName">heightFieldName</param>
        /// <param name="floorFieldName">floorFieldName</param>
        /// <param name="floorHeight">floorHeight</param>
        public void AddHeightFieldByFloor(string heightFieldName, string floorFieldName, double floorHeight)
        {
            string dbfFilePath = Path.ChangeExtension(this.filePath, ".dbf");
            DbaseFileReader dbaseFileReader = new DbaseFileReader(dbfFilePath);
            DbaseFileHeader dbaseHeader = dbaseFileReader.GetHeader();
            List<ArrayList> tempDataTable = new List<ArrayList>();

            foreach (var person in dbaseFileReader)
            {
                var row = person as ArrayList;
                tempDataTable.Add(row);
            }
            // The index is taken before the new column is added, so it still points at the floor
            // field; a missing field gives -1 and throws before the dbf is rewritten.
            var floorfieldIndex = new List<DbaseFieldDescriptor>(dbaseHeader.Fields).FindIndex(m => m.Name == floorFieldName);
            if (floorfieldIndex < 0)
            {
                throw new ArgumentException("The floor field does not exist!", nameof(floorFieldName));
            }
            using (DbaseFileWriter writer = new DbaseFileWriter(dbfFilePath))
            {
                dbaseHeader.AddColumn(heightFieldName, 'N', 18, 3);
                writer.Write(dbaseHeader);
                foreach (var data in tempDataTable)
                {
                    double floor = 0;
                    // A floor value that does not parse leaves floor at 0, which gives height 0;
                    // e.g. floor "5" with floorHeight 3.0 gives 15.
                    double.TryParse(data[floorfieldIndex].ToString(), out floor);

                    var height = floor * floorHeight;
                    data.Add(height);
                    writer.Write(data);
                }

                writer.WriteEndOfDbf();
                writer.Close();
            }
        }
        /// <summary>
        /// GetHeightFieldName
        /// </summary>
        public string GetHeightFieldName()
        {
            // Starts from FsweHeight and appends 1, 2 and so on until no existing field matches,
            // ignoring case; e.g. with FSWEHEIGHT and FsweHeight1 present it returns FsweHeight2.
            var name = "FsweHeight";
            DbaseFileReader dbaseFileReader = new DbaseFileReader(Path.ChangeExtension(this.filePath, ".dbf"));
            DbaseFileHeader dbaseHeader = dbaseFileReader.GetHeader();
            var num = 1;
            var currentHeightFiledName = name;
            while (dbaseHeader.Fields.Any(m => m.Name.Equals(currentHeightFiledName, StringComparison.OrdinalIgnoreCase)))
            {
                currentHeightFiledName = name + num.ToString();
                num++;
            }
            return currentHeightFiledName;
        }

        /// <summary>
        /// 判断图层是否是面图层
        /// </summary>
        public bool IsPolygonLayer()
        {
            // The first layer is loaded and cached on the first call. A null result is not cached,
            // so an unreadable file is read again on the next call.
            if (featureLayer is null)
            {
                featureLayer = GetFeatureLayer();
            }
            if (featureLayer is null)
            {
                return false;
            }

            var type = featureLayer.GeometryType;
            // Only a layer typed exactly as Polygon qualifies; a missing type or any other
            // geometry type, such as MultiPolygon, returns false.
            if (!type.HasValue || type.Value != OgcGeometryType.Polygon)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取数字类型字段
        /// </summary>
        /// <returns></returns>
        public List<string> GetNumFields()
        {
            List<string> numFields = new List<string>();
            if (featureLayer is null)
            {
                featureLayer = GetFeatureLayer();
            }
            if (featureLayer != null)
            {
                foreach (var field in featureLayer.Fields)
                {
                    // Only int, long, double and float fields count as numeric, and the list is
                    // empty when no layer could be read.
                    if (field.Type == typeof(int) || field.Type == typeof(long) || field.Type == typeof(double) || field.Type == typeof(float))
                    {
                        numFields.Add(field.Name);
                    }
                }
            }
            return numFields;
        }

        /// <summary>
        /// GetFeatureLayer
        /// </summary>
        /// <returns></returns>
        private FeatureLayer GetFeatureLayer()
        {
            ShapefileReader file2Reader = new ShapefileReader();
            var layerCollection = file2Reader.Read(this.filePath);
            // Null is returned when the reader gives nothing or finds no features; otherwise only
            // the first layer is used.
            if ((layerCollection is null) || !layerCollection.HasFeature)
            {
                return null;
            }
            return layerCollection.FeatureLayers[0];
        }

    }
}
