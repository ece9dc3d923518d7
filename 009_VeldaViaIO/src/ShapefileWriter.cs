/*
 * Writes each layer of a feature collection as a shapefile through NetTopologySuite's
 * ShapefileDataWriter. Write validates through the base class, may redirect output into a
 * subfolder named after the collection, transforms coordinates, then for each layer with geometry
 * builds a dBase header with WriteDBF, writes the features and adds a .prj file when a target
 * coordinate system description is available. The fields progressFileName, currentFile and
 * totalFile are set by Write before each layer and read by dataWriter_Progress, which relays the
 * library's progress to this class's Progress event under the current file name. Header building
 * drops fields whose type cannot be mapped, repeated names and anything past the 253-column cap
 * set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using NetTopologySuite.IO;

using NetTopologySuite.Geometries;

using NetTopologySuite.Features;

namespace VeldaVia.IO
{
    /// <summary>
    /// <para>Shapefile格式文件写出</para>   
    /// <para>Shapefile archives files write</para>
    /// </summary>    
    public class ShapefileWriter : SingleLayerWriter
    {
        /// <summary>
        /// 文件保存进度更新
        /// </summary>
        public override event ProgressEventHandler Progress;

        /// <summary>
        /// 当前输出文件名称
        /// </summary>
        string progressFileName;

        /// <summary>
        /// 当前文件顺序
        /// </summary>
        int currentFile;

        /// <summary>
        /// 总的文件数量
        /// </summary>
        int totalFile;

        /// <summary>
        /// 字段最大数量
        /// </summary>
        int fieldCountMax;

        /// <summary>
        /// <para>输出Shapefile文件或文件夹</para>
        /// <para>Output Shapefile files or folders</para>
        /// </summary>
        /// <param name="filePath">文件或文件夹名称，如果未输出不分图层的简单要素，只有文件名称，featureLayerCollection至少应有一个图层，否者异常</param>
        /// <param name="featureLayerCollection">要素集包括多个图层。如果仅是简单要素，则featureLayerCollection.FeatureLayers.Count == 1</param>
        /// <param name="coordTrans">坐标变换矩阵</param>
        public override FeatureLayerCollection Write(string filePath, FeatureLayerCollection featureLayerCollection, Coord.CoordTrans coordTrans = null)
        {
            // Base validation throws before any file is touched; its returned collection is
            // ignored, and this method continues with its own featureLayerCollection reference.
            base.Write(filePath, featureLayerCollection, coordTrans);
            #region 分片的集合子文件夹
            // When filePath is an existing folder and the collection has a name, output goes into
            // a subfolder of that name, which is created if missing; for example, folder "out"
            // with Name "Roads" becomes "out" + separator + "Roads".
            if (Directory.Exists(filePath))
            {
                if (!string.IsNullOrWhiteSpace(featureLayerCollection.Name))
                {
                    filePath += Path.DirectorySeparatorChar + featureLayerCollection.Name;
                    if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
                }
            }
            #endregion

            // Records the resolved target, including any added subfolder.
            featureLayerCollection.SavePath = filePath;

            // totalFile counts every layer, including empty ones skipped below, and currentFile is
            // raised before the skip, so the counter matches the layer's position in the list.
            currentFile = 0;
            totalFile = featureLayerCollection.FeatureLayers.Count;
            // The collection returned by TransCoord replaces the local reference; it is the one
            // written and returned.
            featureLayerCollection = this.TransCoord(featureLayerCollection, coordTrans);
            foreach (FeatureLayer fl in featureLayerCollection.FeatureLayers)
            {
                currentFile++;
                // A layer without a geometry type produces no file, only a warning.
                if (!fl.GeometryType.HasValue)
                {
                    _logs.AddLog("空图层，忽略输出，图层名称 = " + fl.LayerName + "。", LogLevel.Warning);
                    continue;
                }

                string fileName = null;
                // In folder mode each layer gets its own base name from LayerName; in file mode
                // the base validation has already limited the collection to at most one layer.
                if (Directory.Exists(filePath))
                {
                    fileName = filePath + Path.DirectorySeparatorChar + fl.LayerName;
                    progressFileName = fileName + ".shp";
                }
                else
                {
                    // The data writer wants the base name without extension; whatever extension the
                    // path has (".SHP" or none) is dropped, and the file written is that name plus ".shp".
                    fileName = Path.ChangeExtension(filePath, null);
                    progressFileName = fileName + ".shp"; //for Progress Event
                }
                _logs.AddLog("开始输出Shapefile 文件，文件名称 = " + progressFileName, LogLevel.Info);

                try
                {
                    // A new writer is created per layer and the progress handler is attached to
                    // it, so events always come from the layer currently being written.
                    ShapefileDataWriter dataWriter = new ShapefileDataWriter(fileName, new GeometryFactory(), System.Text.Encoding.Default);
                    dataWriter.Progress += new NetTopologySuite.IO.ProgressEventHandler(dataWriter_Progress);
                    // The header describes the attribute table and is assigned before Write so
                    // that the attribute table is written from it.
                    dataWriter.Header = WriteDBF(fl);
                    // The cast needs fl.Features to implement IList<IFeature>; if it does not, the
                    // exception is logged and the layer is not reported as done.
                    dataWriter.Write((IList<IFeature>)fl.Features);

                    // SavePath points at the .shp and is set before the .prj is attempted.
                    fl.SavePath = progressFileName;

                    // The .prj is written only when the transform, its target system and that
                    // system's Info all exist; it holds the WKT text and shares the .shp base
                    // name.
                    if (coordTrans != null && coordTrans.ToCoordinateSystem != null && coordTrans.ToCoordinateSystem.Info != null)
                    {
                        using (StreamWriter sw = new StreamWriter(Path.ChangeExtension(progressFileName, ".prj"), false, Encoding.Default))
                        {
                            sw.Write(coordTrans.ToCoordinateSystem.Info.WKT);
                        }
                    }

                    // The completion message is logged only when the shapefile and its .prj were
                    // written.
                    _logs.AddLog("生成Shapefile文件完成，文件名称 = " + progressFileName, LogLevel.Info);
                }
                catch (Exception ex) { _logs.AddLog("写入数据错误，请联系AHTE公司, 软件开发商。", ex, LogLevel.Warning); }
            }
            // Returns the transformed collection, whose layers carry the SavePath values set
            // above.
            return featureLayerCollection;
        }

        /// <summary>
        /// 文件写入事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">写入进度</param>
        void dataWriter_Progress(object sender, NetTopologySuite.IO.ProgressEventArgs e)
        {
            // The event sender is the current .shp path rather than the library writer; the
            // library's fraction is passed through together with currentFile and totalFile.
            if (this.Progress != null)
                this.Progress(this.progressFileName, new ProgressEventArgs(e.Progress, currentFile, totalFile, null));
        }

        /// <summary>
        /// <para>写Shapefile数据文件的头</para>
        /// <para>Write Shapefile data file head</para>
        /// </summary>
        /// <param name="fl">要素图层</param>
        /// <returns>数据文件头</returns>
        DbaseFileHeader WriteDBF(FeatureLayer fl)
        {
            // Builds one column per usable layer field; NumRecords must match the number of
            // features written.
            DbaseFileHeader header = new DbaseFileHeader();
            header.NumRecords = fl.Features.Length;

            foreach (var field in fl.Fields)
            { 
                // f is only used in the duplicate-name check below.
                DbaseFieldDescriptor f = field;
                char fieldType = '\0';
                try
                {
                    // GetDbaseType maps the CLR type to a dBase type code; a type it cannot map
                    // throws, and that field is skipped with a warning.
                    fieldType = NetTopologySuite.IO.DbaseFieldDescriptor.GetDbaseType(field.Type);
                }
                catch (Exception ex)
                {
                    _logs.AddLog("字段名称：" + field.Name + "的类型为：" + fieldType.ToString() + "，不被Shapefile驱动支持，将被忽略。", ex, LogLevel.Warning);
                    continue;
                }

                // Once 253 columns exist, the remaining fields are dropped without a log entry.
                if (header.Fields.Length >= fieldCountMax) break;
                // A repeated name is compared with string.Equals, so the match is case-sensitive;
                // the first field with that name wins.
                if (header.Fields.Any(m => m.Name.Equals(f.Name))) continue;
                try
                {
                    // Defaults are a width of 254 and 3 decimals, raised to the field's
                    // DecimalCount when that is larger; a DecimalCount of 6 gives 6, while 2 gives
                    // 3.
                    int fieldLength = 254;
                    int decimalCount = 3;
                    if (field.DecimalCount > 3) decimalCount = field.DecimalCount;

                    // Integer CLR types get width 18 and no decimals, whatever their dBase code.
                    if (isNativeNumeric(field.Type))
                    {
                        fieldLength = 18;
                        decimalCount = 0;
                    }
                    else
                    {
                        // Other types are sized by dBase code, upper or lower case; codes not
                        // listed keep the default width 254.
                        switch (fieldType)
                        {
                            case 'C':
                            case 'c':
                                //Character         ‘C’     Any           254    -              n/a
                                fieldLength = 254;
                                break;
                            case 'S':
                            case 's':
                                //String            ‘S’     Any           254    -              n/a
                                fieldLength = 254;
                                break;
                            case 'D':
                            case 'd':
                                //Date              ‘D’     Date           8     -              n/a      
                                fieldLength = 8;
                                break;
                            case 'F':
                            case 'f':
                                //Float             ‘F’     Numeric       20    -              n/a
                                fieldLength = 20;
                                break;
                            case 'N':
                            case 'n':
                                //Numeric           ‘N’     Numeric       18    -              n/a
                                fieldLength = 18;
                                break;
                            case 'L':
                            case 'l':
                                //Logical           ‘L’     Logical        1    -              n/a
                                fieldLength = 1;
                                break;
                            default:
                                break;
                        }
                    }

                    // A failure while adding the column is caught below, and only that field is
                    // left out.
                    header.AddColumn(field.Name, fieldType, fieldLength, decimalCount);
                }
                catch (Exception ex) { _logs.AddLog("字段名称：" + field.Name + "的类型为：" + fieldType.ToString() + "，不被Shapefile驱动支持，将被忽略。", ex, LogLevel.Warning); }
            }

            return header;
        }

        /// <summary>
        /// 是否为内存中数值
        /// </summary>
        /// <param name="type">字段类型</param>
        /// <returns>是否为整数类型</returns>
        bool isNativeNumeric(Type type)
        { return type == typeof(Int16) || type == typeof(Int32) || type == typeof(Int64) || type == typeof(UInt16) || type == typeof(UInt32) || type == typeof(UInt64); }

        public ShapefileWriter()
        {
            // Caps the number of attribute columns WriteDBF adds to a header.
            fieldCountMax = 253;
        }
    }
}
