/*
 * Wraps a reader and a writer for one spatial file format behind a common interface, and records
 * logs, per-path success flags and progress for each operation. Read and Merge both go through the
 * protected Read. It runs the reader over each path and either appends the returned layers or
 * merges layers and tables by case-insensitive name, then gives duplicate layer names a numeric
 * suffix. Write renames duplicates the same way, calls the writer, and keeps each returned
 * collection in WritedFeatureLayerCollection. A static, lazily built list holds one instance of
 * each known format and is used for lookup by extension and for building dialog filter strings.
 */
using GeoAPI.CoordinateSystems;
using VeldaVia.Coord;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
namespace VeldaVia.IO.Format
{
    /// <summary>
    /// Reader and Writer can only be assigned through the protected setters, so a derived class
    /// must assign them before Read, ReadInfo or Write is called, because those methods use them
    /// without a null check.
    /// </summary>
    public class FileFormatModel : IFileFormat
    {
        private string _name;
        private string _extension;
        /// <summary>
        /// IsSingleFile, IsRasterFile and IsFolder are only stored and announced through Notify; no
        /// method in this class branches on them.
        /// </summary>
        private bool _isSingleFile;
        private bool _isRasterFile;
        private bool _isFolder;
        private bool _isInputEnabled;
        private bool _isOutputEnabled;
        private IReader _reader;
        private IWriter _writer;
        /// <summary>
        /// Creates both log collections up front, so ReadLogs and WriteLogs are non-null before any
        /// read or write; ReadSuccesses stays null until Read runs.
        /// </summary>
        public FileFormatModel()
        {
            _isInputEnabled = true;
            _isOutputEnabled = true;
            _readLogs = new LogCollection();
            _writeLogs = new LogCollection();
        }
        /// <summary>
        /// Chains to the parameterless constructor first so the log collections exist, then
        /// replaces the default true values for input and output enablement.
        /// </summary>
        public FileFormatModel(string name, string extension, bool isSingleFile, bool isInputEnabled = true, bool isOutputEnabled = true)
            : this()
        {
            _name = name;
            _extension = extension;
            _isSingleFile = isSingleFile;
            _isInputEnabled = isInputEnabled;
            _isOutputEnabled = isOutputEnabled;
        }
        #region 各属性的定义
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                Notify("Name");
            }
        }
        public string Extension
        {
            get { return _extension; }
            set
            {
                _extension = value;
                Notify("Extension");
            }
        }
        /// <summary>
        /// For a Name of "Text" and an Extension of ".txt", this yields "Text (*.txt)", so
        /// Extension is expected to include its leading dot.
        /// </summary>
        public string Display => Name + " (*" + Extension + ")";
        public bool IsSingleFile
        {
            get { return _isSingleFile; }
            set
            {
                _isSingleFile = value;
                Notify("IsSingleFile");
            }
        }
        public bool IsRasterFile
        {
            get { return _isRasterFile; }
            set
            {
                _isRasterFile = value;
                Notify("IsRasterFile");
            }
        }
        public bool IsFolder
        {
            get { return _isFolder; }
            set
            {
                _isFolder = value;
                Notify("IsFolder");
            }
        }
        public bool IsInputEnabled
        {
            get { return _isInputEnabled; }
            set
            {
                _isInputEnabled = value;
                Notify("IsInputEnabled");
            }
        }
        public bool IsOutputEnabled
        {
            get { return _isOutputEnabled; }
            set
            {
                _isOutputEnabled = value;
                Notify("IsOutputEnabled");
            }
        }
        /// <summary>
        /// The base returns null; derived formats may override this to name their preferred output
        /// format.
        /// </summary>
        public virtual FileFormatModel DefaultOutputFormat => null;
        protected IReader Reader
        {
            get { return _reader; }
            set
            {
                _reader = value;
                // Each assignment adds Reader_Progress to the new reader's Progress event, which
                // is how reader progress reaches subscribers of ReadProgress.
                _reader.Progress += Reader_Progress;
            }
        }
        protected IWriter Writer
        {
            get { return _writer; }
            set
            {
                _writer = value;
                // Same hookup as Reader: writer progress is relayed to WriteProgress through
                // Writer_Progress.
                _writer.Progress += Writer_Progress;
            }
        }
        /// <summary>
        /// 读取进度 0~1
        /// </summary>
        public event ProgressEventHandler ReadProgress;
        /// <summary>
        /// Replaced with a fresh collection at the start of every Read, so it holds only the logs
        /// of the latest read.
        /// </summary>
        protected LogCollection _readLogs;
        /// <summary>
        /// 读取文件出现的日志
        /// </summary>
        public LogCollection ReadLogs
        {
            get { return _readLogs; }
        }
        /// <summary>
        /// Holds one flag per path passed to the latest Read, in the same order as the paths,
        /// including failed and empty files.
        /// </summary>
        protected List<bool> _readSuccesses;
        public List<bool> ReadSuccesses => _readSuccesses;
        /// <summary>
        /// Set by Read only when the reader reports non-null info, and by ReadInfo, so it can keep
        /// a value from an earlier call.
        /// </summary>
        protected IInfo _info;
        public IInfo Info
        {
            get
            {
                return _info;
            }
        }
        /// <summary>
        /// Created on the first Write and then only appended to, so it collects output from every
        /// Write made on this instance.
        /// </summary>
        protected FeatureLayerCollection _writedFeatureLayerCollection;
        public FeatureLayerCollection WritedFeatureLayerCollection
        {
            get { return _writedFeatureLayerCollection; }
        }
        /// <summary>
        /// 写文件进度 0~1
        /// </summary>
        public event ProgressEventHandler WriteProgress;
        protected LogCollection _writeLogs;
        /// <summary>
        /// 写入文件出现的日志
        /// </summary>
        public LogCollection WriteLogs
        {
            get { return _writeLogs; }
        }
        #endregion
        #region 读取
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="filePaths"></param>
        /// <returns></returns>
        public virtual FeatureLayerCollection Read(params string[] filePaths)
        {
            return Read(false, filePaths);
        }
        /// <summary>
        /// 读取文件，如果多个文件同一名称的图层将会合并
        /// </summary>
        /// <param name="filePaths"></param>
        /// <returns></returns>
        public virtual FeatureLayerCollection Merge(params string[] filePaths)
        {
            // Same as Read, except that layers and tables with matching names across the files are
            // combined instead of listed side by side.
            return Read(true, filePaths);
        }
        /// <summary>
        /// A path with no colon that contains "password=" in any case counts as a connection
        /// string: "host=db;password=pw" returns true, while "C:\data\a.shp" returns false because
        /// of its colon.
        /// </summary>
        private bool IsConnectionString(string path)
        {
            if(!path.Contains(":")&&path.ToLower().Contains("password="))
                return true;
            return false;
        }
        /// <summary>
        /// 最后返回集合内的feature图层层以及表的table都是独立不与上一方法集合中的层共用的；
        /// </summary>
        /// <param name="isMergeConvert"></param>
        /// <param name="filePaths"></param>
        /// <param name="layerNames"></param>
        /// <returns></returns>
        protected FeatureLayerCollection Read(bool isMergeConvert, string[] filePaths, List<string> layerNames = null)
        {
            // Logs and success flags are reset for each call, while _info is not.
            _readLogs = new LogCollection();
            _readSuccesses = new List<bool>();
            // An empty array is rejected with the same exception as null.
            if (filePaths == null || filePaths.Length == 0)
                throw new ArgumentNullException("filePaths");
            FeatureLayerCollection FeatureLayerCollection = new FeatureLayerCollection();
            foreach (string filePath in filePaths)
            {
                // For connection strings, the start and end log lines leave out the path text, so
                // the password-bearing string is not written to the log.
                if(IsConnectionString(filePath))
                    this._readLogs.AddLog("read:startTime" , LogLevel.Info);
                else
                    this._readLogs.AddLog("read:startTime " + filePath, LogLevel.Info);
                try
                {
                    FeatureLayerCollection FeatureLayerCollectionTemp = null;
                    // When layerNames is given, it is passed to the reader overload so that only
                    // the named layers are requested.
                    if(layerNames==null)
                        FeatureLayerCollectionTemp = Reader.Read(filePath);
                    else
                        FeatureLayerCollectionTemp = Reader.Read(filePath, layerNames);
                    if (Reader.Info != null)
                        _info = Reader.Info;
                    // Reader logs are copied after every file, whether or not the file turned out
                    // to hold features.
                    _readLogs.AddRange(Reader.Logs);
                    // A file that yields nothing, or only an empty collection, is logged as an
                    // error and marked false, and the loop moves on to the next path.
                    if (FeatureLayerCollectionTemp == null || !FeatureLayerCollectionTemp.HasFeature)
                    {
                        _readLogs.AddLog("文件没有矢量或属性数据！", LogLevel.Error);
                        _readSuccesses.Add(false);
                        continue;
                    }
                    if (!isMergeConvert)
                    {
                        FeatureLayerCollection.AddRange(FeatureLayerCollectionTemp);
                    }
                    else
                    {
                        // With this setting on, every layer of the current file takes the name of
                        // the first layer already collected (or its own first layer on the first
                        // file), so all files collapse into a single merged layer.
                        if (Settings.Default.IsMergeDiffLayerName)
                        {
                            string layerName = string.Empty;
                            if (FeatureLayerCollection.FeatureLayers.Count > 0)
                                layerName = FeatureLayerCollection.FeatureLayers[0].LayerName;
                            else if (FeatureLayerCollectionTemp.FeatureLayers.Count > 0)
                                layerName = FeatureLayerCollectionTemp.FeatureLayers[0].LayerName;
                            FeatureLayerCollectionTemp.FeatureLayers.ForEach(fl => fl.LayerName = layerName);
                        }
                        foreach (FeatureLayer featureLayer in FeatureLayerCollectionTemp.FeatureLayers)
                        {
                            // Names match case-insensitively: a layer "Roads" from the second file
                            // adds its features to "ROADS" from the first, and a new name is
                            // appended as its own layer.
                            FeatureLayer featureLayerOld = FeatureLayerCollection.FeatureLayers.FirstOrDefault(m => m.LayerName.Equals(featureLayer.LayerName, StringComparison.OrdinalIgnoreCase));
                            if (featureLayerOld != null)
                            {
                                featureLayerOld.AddFeatures(featureLayer.Features);
                            }
                            else
                            {
                                FeatureLayerCollection.FeatureLayers.Add(featureLayer);
                            }
                        }
                        // Tables follow the same rule, and a matching table is combined through
                        // DataTable.Merge.
                        foreach (System.Data.DataTable dataTable in FeatureLayerCollectionTemp.DataTables)
                        {
                            System.Data.DataTable dataTableOld = FeatureLayerCollection.DataTables.FirstOrDefault(m => m.TableName.Equals(dataTable.TableName, StringComparison.OrdinalIgnoreCase));
                            if (dataTableOld != null)
                            {
                                dataTableOld.Merge(dataTable);
                            }
                            else
                            {
                                FeatureLayerCollection.DataTables.Add(dataTable);
                            }
                        }
                    }
                    _readSuccesses.Add(true);
                }
                catch (Exception ex)
                {
                    // A failure marks this path false but does not stop the loop; the reader's
                    // logs are still copied, and the inner exception, when present, is logged
                    // instead of the outer one.
                    _readSuccesses.Add(false);
                    _readLogs.AddRange(Reader.Logs);
                    if (ex.InnerException != null)
                        _readLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                    else
                        _readLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }
                if (IsConnectionString(filePath))
                    this._readLogs.AddLog("read:endTime" , LogLevel.Info);
                else
                    this._readLogs.AddLog("read:endTime "+ filePath, LogLevel.Info);
            }
            // Renaming runs once after all paths, so suffixes are assigned across the whole
            // result, not per file.
            DealFeatureLayerName(FeatureLayerCollection);
            return FeatureLayerCollection;
        }
        /// <summary>
        /// 处理名称相同的图层，名称是添加的index
        /// </summary>
        /// <param name="featureLayerCollection"></param>
        private void DealFeatureLayerName(FeatureLayerCollection featureLayerCollection)
        {
            // Renames layers in place: for each name shared by more than one layer, every layer
            // except the first gets a "_n" suffix, and its old name is kept in SourceLayerName.
            List<FeatureLayer> featureLayers = featureLayerCollection.FeatureLayers;
            var layerNames = featureLayers.Select(m => m.LayerName).Distinct();
            foreach (string layerName in layerNames)
            {
                // Layers with a null name never match, so they are left untouched.
                IEnumerable<FeatureLayer> sameNameFeatureLayers = featureLayers.Where(m => m.LayerName != null && m.LayerName.Equals(layerName, StringComparison.OrdinalIgnoreCase));
                int sameNameCount = sameNameFeatureLayers.Count();
                if (sameNameCount > 1)
                {
                    for (int i = 1; i < sameNameCount; i++)
                    {
                        // The query is re-evaluated each pass, so the last layer still bearing the
                        // name is the one renamed. With three layers named "A", pass 1 renames the
                        // third to "A_1" and pass 2 renames the second to "A_2", leaving "A",
                        // "A_2", "A_1".
                        FeatureLayer featureLayer = sameNameFeatureLayers.ElementAt(sameNameFeatureLayers.Count() - 1);
                        featureLayer.SourceLayerName = featureLayer.LayerName;
                        featureLayer.LayerName = featureLayer.LayerName + "_" + i;
                    }
                }
            }
        }
        /// <summary>
        /// Tries each path in order and stops at the first one whose reader info is non-null;
        /// exceptions are swallowed, so _info may end up null with no log entry.
        /// </summary>
        public virtual void ReadInfo(params string[] filePaths)
        {
            if (filePaths == null || filePaths.Length == 0)
                return;
            foreach (string filePath in filePaths)
            {
                try
                {
                    Reader.ReadInfo(filePath);
                    _info = Reader.Info;
                    if (_info!=null)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Forwards the reader's sender and arguments unchanged to ReadProgress subscribers.
        /// </summary>
        protected void Reader_Progress(object sender, ProgressEventArgs e)
        {
            if (ReadProgress != null)
                ReadProgress(sender, e);
        }
        #endregion
        #region 写入
        /// <summary>
        /// 将图层集合写入到文件
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="featureLayerCollection"></param>
        public virtual bool Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            // Write logs are reset per call, while _writedFeatureLayerCollection keeps growing
            // across calls.
            _writeLogs = new LogCollection();
            bool isWriteSuccess = false;
            if (IsConnectionString(filePath))
            {
                // For a connection-string target holding exactly one layer, the layer name takes
                // the place of the path in the log line.
                if (featureLayerCollection!= null && featureLayerCollection.FeatureLayers.Count == 1)
                {
                    string layerName = featureLayerCollection.FeatureLayers[0].LayerName;
                    _writeLogs.AddLog("write:startTime" + layerName, LogLevel.Info);
                }
                else
                {
                    _writeLogs.AddLog("write:startTime", LogLevel.Info);
                }
            }
            else
            {
                // For an ordinary path, the start and end lines are skipped when the path names an
                // existing directory.
                if (!Directory.Exists(filePath))
                    _writeLogs.AddLog("write:startTime" + filePath, LogLevel.Info);
            }
            try
            {
                // Renaming changes the caller's layer objects, so duplicate names stay suffixed
                // after the call returns.
                DealFeatureLayerName(featureLayerCollection);
                if (_writedFeatureLayerCollection == null)
                    _writedFeatureLayerCollection = new FeatureLayerCollection();
                // On success, writer logs are copied only after Write returns; if Write throws,
                // the catch block copies them instead.
                _writedFeatureLayerCollection.AddRange(Writer.Write(filePath, featureLayerCollection, coordTrans)); _writeLogs.AddRange(Writer.Logs);
                isWriteSuccess = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(Writer.Logs);
                // As in Read, the inner exception is preferred for the error entry, and the method
                // reports failure through its return value instead of rethrowing.
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                isWriteSuccess = false;
            }
            if (IsConnectionString(filePath))
            {
                if (featureLayerCollection!= null && featureLayerCollection.FeatureLayers.Count == 1)
                {
                    string layerName = featureLayerCollection.FeatureLayers[0].LayerName;
                    _writeLogs.AddLog("write:endTime" + layerName,  LogLevel.Info);
                }
                else
                {
                    _writeLogs.AddLog("write:endTime" , LogLevel.Info);
                }
            }
            else
            {
                if (!Directory.Exists(filePath))
                    _writeLogs.AddLog("write:endTime" + filePath, LogLevel.Info);
            }
            return isWriteSuccess;
        }
        /// <summary>
        /// Wraps a single layer in a new collection so that it passes through the same renaming,
        /// logging and bookkeeping as a collection write.
        /// </summary>
        public virtual bool Write(string filePath, FeatureLayer featureLayer, CoordTrans coordTrans = null)
        {
            FeatureLayerCollection FeatureLayerCollection = new FeatureLayerCollection();
            FeatureLayerCollection.FeatureLayers.Add(featureLayer);
            return Write(filePath, FeatureLayerCollection, coordTrans);
        }
        /// <summary>
        /// Forwards the writer's sender and arguments unchanged to WriteProgress subscribers.
        /// </summary>
        protected void Writer_Progress(object sender, ProgressEventArgs e)
        {
            if (WriteProgress != null)
                WriteProgress(sender, e);
        }
        #endregion
        #region 相关静态方法
        /// <summary>
        /// Built on first access and then reused, so every caller shares the same format instances,
        /// along with their logs, Info and written collections.
        /// </summary>
        private static List<FileFormatModel> _fileFormats;
        /// <summary>
        /// 获取支持的文件模块
        /// </summary>
        public static List<FileFormatModel> FileFormats
        {
            get
            {
                if (_fileFormats == null)
                {
                    _fileFormats = new List<FileFormatModel>()
                    {
                        new SHPFormatModel(), new GDBFormatModel(), new DWGFormatModel(),
                        new KMLFormatModel(), new Excel2007FormatModel(), new Excel2007WKTFormatModel(), new GeoJSONFormatModel(),
                        new GPXFormatModel(), new SqlServerFormatModel(), new MySqlFormatModel(), new PostgreSqlFormatModel(),
                        new KMZFormatModel(), new DXFFormatModel(), new Excel2003FormatModel(), new Excel2003WKTFormatModel(),
                        new TXTFormatModel(), new CSVFormatModel(), new DATFormatModel(), new GeoJSONExtFormatModel(),
                        new TifFormatModel(), new ImgFormatModel(),new BmpFormatModel(),new JpgFormatModel(),new PngFormatModel(), new TiffFormatModel(),new PDFFormatModel(),
                        new ImageFormatModel(ImageFormat.Jpeg)
                    };
                }
                return _fileFormats;
            }
        }
        /// <summary>
        /// 获取格式名称
        /// </summary>
        public static string GetName(string extension)
        {
            FileFormatModel fileFormat = GetFormat(extension);
            if (fileFormat == null)
                return null;
            return fileFormat.Name;
        }
        /// <summary>
        /// 获取文件格式
        /// </summary>
        /// <param name="extension"></param>
        public static FileFormatModel GetFormat(string extension)
        {
            // Returns the first format in list order whose extension matches case-insensitively,
            // or null; list order decides which of two formats sharing an extension wins.
            return FileFormats.FirstOrDefault(m => m.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// 获取过滤字符串
        /// </summary>
        /// <param name="fileFormats">格式集合</param>
        /// <returns></returns>
        public static string GetFilterString(IEnumerable<IFileFormat> fileFormats)
        {
            // Builds three parts: the "all supported" label with its patterns, a bare list of all
            // patterns, and one name/pattern pair per format.
            if (fileFormats == null)
                return null;
            StringBuilder filterBuilder = new StringBuilder();
            StringBuilder allSupportBuilder = new StringBuilder();
            StringBuilder allFilterBuilder = new StringBuilder();
            allSupportBuilder.Append("所有支持的格式|");
            foreach (IFileFormat fileFormat in fileFormats)
            {
                allSupportBuilder.Append("*" + fileFormat.Extension + ";");
                allFilterBuilder.Append("*" + fileFormat.Extension + ";");
                filterBuilder.Append(GetFilterString(fileFormat) + "|");
            }
            // Each of these removals drops the trailing ";" or "|" left by the loop.
            if (allSupportBuilder.Length > 0)
                allSupportBuilder.Remove(allSupportBuilder.Length - 1, 1);
            allSupportBuilder.Append("|");
            if (allFilterBuilder.Length > 0)
                allFilterBuilder.Remove(allFilterBuilder.Length - 1, 1);
            if (filterBuilder.Length > 0)
                filterBuilder.Remove(filterBuilder.Length - 1, 1);
            // Places the combined "all supported" section in front of the per-format pairs to form
            // the final filter string.
            filterBuilder.Insert(0, allSupportBuilder.Append("|").Append(allFilterBuilder).Append("|"));
            return filterBuilder.ToString();
        }
        /// <summary>
        /// 获取过滤字符串
        /// </summary>
        /// <param name="fileFormat">格式</param>
        /// <returns></returns>
        public static string GetFilterString(IFileFormat fileFormat)
        {
            if (fileFormat == null)
                return null;
            // For a Name of "Text" and an Extension of ".txt", this gives "Text (*.txt)|*.txt".
            return fileFormat.Name + " (*" + fileFormat.Extension + ")|*" + fileFormat.Extension;
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot turn it null.
        /// </summary>
        public void Notify(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
