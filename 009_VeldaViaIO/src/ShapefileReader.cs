using System;
using System.IO;
using System.Text.RegularExpressions;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using ProjNet.IO.CoordinateSystems;

namespace VeldaVia.IO
{
    /// <summary>
    /// <para>Shapefile格式文件读取：.shp几何、.dbf属性、.prj坐标系统</para>
    /// <para>Shapefile archives files read</para>
    /// </summary>
    public class ShapefileReader : ReaderBase
    {
        /// <summary>
        /// 读取进度更新
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 读取Shapefile文件为一个与文件同名的图层
        /// </summary>
        /// <param name="filePath">.shp文件路径</param>
        public override FeatureLayerCollection Read(string filePath)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException("shp文件不存在", filePath);
            // Cleared per call, so the logs describe only this file.
            _logs.Clear();
            string layerName = Path.GetFileNameWithoutExtension(filePath);
            var featureLayerCollection = new FeatureLayerCollection(layerName);
            var featureLayer = new FeatureLayer(layerName);
            // The .prj is read first, so Info is set even if reading the shapes throws later.
            ReadInfo(filePath);
            using (var reader = Shapefile.OpenRead(filePath))
            {
                foreach (DbfField field in reader.Fields)
                    featureLayer.AddField(new DbaseFieldDescriptor { Name = field.Name, DbaseType = (char)field.FieldType, Length = field.Length, DecimalCount = field.NumericScale });
                // A float count keeps count / RecordCount fractional. Integer division would
                // report 0 until the last record.
                float count = 0;
                bool deleted;
                while (reader.Read(out deleted))
                {
                    count++;
                    // Raised before the skip checks, so deleted and empty records also advance
                    // progress.
                    if (Progress != null) Progress(filePath, new ProgressEventArgs(count / reader.RecordCount));
                    // Deleted records and null shapes carry no feature.
                    if (deleted || reader.Geometry == null || reader.Geometry.IsEmpty) continue;
                    try
                    {
                        featureLayer.AddFeature(new Feature(reader.Geometry, reader.Fields.ToAttributesTable()));
                    }
                    catch (Exception ex)
                    {
                        // The record's position, counted from 1, identifies the failed feature.
                        _logs.AddLog(layerName, count.ToString(), "读取要素失败", ex, LogLevel.Warning);
                    }
                }
            }
            featureLayerCollection.FeatureLayers.Add(featureLayer);
            return featureLayerCollection;
        }

        /// <summary>
        /// 读取.prj坐标系统，没有.prj时为空
        /// </summary>
        /// <param name="filePath">.shp文件路径</param>
        public override void ReadInfo(string filePath)
        {
            _info = null;
            string prjPath = Path.ChangeExtension(filePath, ".prj");
            if (!File.Exists(prjPath)) return;
            try
            {
                // ProjNET 2.0 writes a projected system's UNIT before its PROJECTION (so do the .prj files
                // the writer makes from it) but reads it only after the parameters.
                string wkt = Regex.Replace(File.ReadAllText(prjPath).Trim(), @"(, ?UNIT\[[^\[\]]*\])(, ?PROJECTION.*)\]$", "$2$1]");
                _info = CoordinateSystemWktReader.Parse(wkt);
            }
            catch (Exception ex)
            {
                // A bad .prj leaves Info null and only logs a warning. Reading the shapes still
                // goes on.
                _logs.AddLog("坐标系统文件无法解析：" + prjPath, ex, LogLevel.Warning);
            }
        }
    }
}
