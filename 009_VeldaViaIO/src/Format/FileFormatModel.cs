/*
 * Describes one file or database format and runs its reads and writes. Subclasses assign Reader
 * and Writer, and each setter forwards that object's Progress event to ReadProgress or
 * WriteProgress. Read sends every path to the Reader and either appends or merges the returned
 * layers, then renames duplicate layer names. It rebuilds ReadLogs and ReadSuccesses on every
 * call. Write logs the start and end of an export, passes the collection to the Writer and adds
 * the result to WritedFeatureLayerCollection, which is never cleared. The static members hold a
 * shared registry of format instances, extension lookup and file-dialog filter strings.
 */
using ProjNet.CoordinateSystems;
using VeldaVia.Coord;
using NetTopologySuite.Features;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 文件格式模型类
    /// </summary>
    /// <createTime>2015/11/22 15:58:47</createTime>
    public class FileFormatModel : IFileFormat
    {
        /// <summary>
        /// Input and output start enabled and both log collections start empty. ReadSuccesses stays
        /// null until the first Read.
        /// </summary>
        public FileFormatModel()
        { 
            this._isInputEnabled = true;
            this._isOutputEnabled = true;
            this._readLogs = new LogCollection();
            this._writeLogs = new LogCollection();
        }

        /// <summary>
        /// 创建文件格式模型类的实例
        /// </summary>
        /// <param name="name">格式名字。</param>
        /// <param name="extension">格式包含的扩展名。</param>
        public FileFormatModel(string name, string extension, bool isSingleFile, bool isInputEnabled = true, bool isOutputEnabled = true)
            : this()
        {
            // These go through the property setters, so each one calls Notify. No handler can be
            // attached while the object is still being built, so nothing receives these
            // notifications.
            this.Name = name;
            this.Extension = extension;
            this.IsSingleFile = isSingleFile;
            this.IsInputEnabled = isInputEnabled;
            this.IsOutputEnabled = isOutputEnabled;
        }


        #region 属性

        private string _name;
        /// <summary>
        /// 获取或设置格式名字。
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                this.Notify("Name");
            }
        }

        private string _extension;
        /// <summary>
        /// 获取或设置格式包含的扩展名。
        /// </summary>
        public string Extension
        {
            get { return _extension; }
            set
            {
                _extension = value;
                this.Notify("Extension");
            }
        }

        /// <summary>
        /// 返回友好显示字符串。
        /// </summary>
        public string Display { get { return this.Name + "(*" + this.Extension + ")"; } }

        private bool _isSingleFile;
        /// <summary>
        /// 获取或设置一个值，该值指示当前格式文件是否为单个文件。
        /// </summary>
        public bool IsSingleFile
        {
            get { return _isSingleFile; }
            set
            {
                _isSingleFile = value;
                this.Notify("IsSingleFile");
            }
        }


        private bool _isRasterFile;
        /// <summary>
        /// 获取或设置一个值，该值指示当前格式文件是否为栅格文件。
        /// </summary>
        public bool IsRasterFile
        {
            get { return _isRasterFile; }
            set
            {
                _isRasterFile = value;
                this.Notify("IsRasterFile");
            }
        }

        /// <summary>
        /// 文件夹
        /// </summary>
        private bool _isFolder;
        /// <summary>
        /// 获取或设置一个值，该值指示当前格式是否为文件夹。
        /// </summary>
        public bool IsFolder
        {
            get { return _isFolder; }
            set
            {
                _isFolder = value;
                this.Notify("IsFolder");
            }
        }

        private bool _isInputEnabled;
        /// <summary>
        /// 获取或设置一个值，该值指示当前文件格式是否启用输入相关功能。
        /// </summary>
        public bool IsInputEnabled
        {
            get { return _isInputEnabled; }
            set
            {
                _isInputEnabled = value;
                this.Notify("IsInputEnabled");
            }
        }

        private bool _isOutputEnabled;
        /// <summary>
        /// 是否启用输出
        /// </summary>
        public bool IsOutputEnabled
        {
            get { return _isOutputEnabled; }
            set
            {
                _isOutputEnabled = value;
                this.Notify("IsOutputEnabled");
            }
        }

        /// <summary>
        /// 默认导出的文本格式
        /// </summary>
        public virtual FileFormatModel DefaultOutputFormat
        {
            get
            {
                // The base model has no preferred export format. The property is virtual so a
                // subclass can return one.
                return null;
            }
        }

        private IReader _reader;
        /// <summary>
        /// 阅读器
        /// </summary>
        protected IReader Reader
        {
            get { return _reader; }
            set 
            {
                // The value must not be null, because its Progress event is subscribed on the next
                // line.
                _reader = value;
                _reader.Progress += Reader_Progress;
            }
        }

        private IWriter _writer;
        /// <summary>
        /// 编写器
        /// </summary>
        protected IWriter Writer 
        {
            get { return _writer; }
            set 
            {
                // As with Reader, the new value must not be null, because its Progress event is
                // subscribed immediately.
                _writer = value;
                _writer.Progress += Writer_Progress;
            }
        }

        #endregion

        #region IReader接口
        /// <summary>
        /// 读取进度改变
        /// </summary>
        public event ProgressEventHandler ReadProgress;

        protected LogCollection _readLogs;
        public LogCollection ReadLogs { get { return this._readLogs; } }

        /// <summary>
        /// Holds one entry per path, in the order the paths were passed to the last Read. An entry
        /// is true only when that path produced layers with features and they were added without an
        /// exception.
        /// </summary>
        protected List<bool> _readSuccesses;

        /// <summary>
        /// 获取结果状态
        /// </summary>
        public List<bool> ReadSuccesses { get { return this._readSuccesses; } }

        /// <summary>
        /// Set from the Reader by Read and ReadInfo. After Read it holds the Info of the last path
        /// that supplied a non-null one.
        /// </summary>
        protected IInfo _info;
        public IInfo Info { get { return this._info; } }

        /// <summary>
        /// 获取当前编写的图层集。
        /// </summary>
        public FeatureLayerCollection WritedFeatureLayerCollection
        {
            // Created on the first Write and only ever appended to, so it gathers the output of
            // every Write made on this instance.
            get { return this._writedFeatureLayerCollection; }
        }

        /// <summary>
        ///  从文件集读取所有的图层集合。
        /// </summary>
        /// <param name="filePaths">文件集路径集合。</param>
        /// <returns>图层集合。</returns>
        public virtual FeatureLayerCollection Read(params string[] filePaths)
        {
            // Without merging, layers from every path are kept side by side. Repeated names are
            // then given "#n" suffixes by ReseFID.
            return this.Read(false, filePaths);
        }

        /// <summary>
        /// 合并读取[这个合并的逻辑和其他还不同
        /// 合并逻辑说明this.Read(false, "res/merge/广东省/长沙岛/长沙岛_航行安全要素.gdb", "res/merge/广东省/长沙岛/长沙岛_Navigation Safetu.gdb");]
        /// 控制台只获取一个文本
        /// this.Read(false, "res/merge/江西省/波阳县/波阳县_Navigation Safetu.gdb", "res/merge/江西省/乐平市/乐平市_Navigation Safetu.gdb");
        /// </summary>
        /// <param name="filePaths">文件集路径集合。</param>
        /// <returns>图层集合。</returns>
        public virtual FeatureLayerCollection Merge(params string[] filePaths)
        {
            // Merging combines layers and data tables whose names match, ignoring case, into one
            // entry per name across all the paths.
            return this.Read(true, filePaths);
        }

        private bool IsDbUrl(string url)
        {
            // A string counts as a database connection only when it has no colon and, once
            // lowercased with "3306" removed, still contains "database". For example,
            // "Server=x;Database=y" gives true, while "C:\data\database.gdb" gives false because
            // of the colon.
            if (!url.Contains(':') && url.ToLower().Replace("3306", "").Contains("database"))
                return true;
            return false;
        }
        /// <summary>
        ///  从文件集读取所有的图层集合。
        /// </summary>
        /// <param name="isMergeConvert">是否合并读取全部图层到一个里面</param>
        /// <param name="filePaths">文件集路径集合。</param>
        /// <param name="layerNames">要读取图层名称集合（只针对数据库）。</param>
        /// <returns>图层集合。</returns>
        protected FeatureLayerCollection Read(bool isMergeConvert, string[] filePaths, List<string> layerNames = null)
        {
            // The logs and success flags are replaced here, so after the call they describe only
            // this Read. This happens before the argument check, so a rejected call still clears
            // earlier results.
            this._readLogs = new LogCollection();
            this._readSuccesses = new List<bool>();
            if (filePaths == null || filePaths.Length == 0)
                throw new ArgumentNullException("文件集路径集合不能为空。");
            FeatureLayerCollection featureLayerCollection = new FeatureLayerCollection();
            foreach (var file in filePaths)
            {
                if (IsDbUrl(file))
                    this._readLogs.AddLog("开始读取数据库。", LogLevel.Info);
                else
                    this._readLogs.AddLog("开始读取文件。" + file, LogLevel.Info);
                try
                {
                    FeatureLayerCollection fLayers = null;
                    // Only subclasses can pass layerNames, because this overload is protected. The
                    // public Read and Merge always take the first branch.
                    if (layerNames == null)
                        fLayers = this.Reader.Read(file);
                    else
                        fLayers = this.Reader.Read(file, layerNames);

                    // The stored Info is replaced only when this Reader supplies one, so a later
                    // path that returns none keeps the previous value.
                    if (this.Reader.Info != null)
                        this._info = this.Reader.Info;

                    this._readLogs.AddRange(this.Reader.Logs);
                    // A path that returns no collection, or one with no features, is marked false
                    // and contributes nothing. The continue also skips the completion log at the
                    // end of the loop for that path.
                    if (fLayers == null || !fLayers.HasFeature)
                    {
                        this._readLogs.AddLog("未读到任何图层数据。", LogLevel.Error);
                        this._readSuccesses.Add(false);
                        continue;
                    }
                    if (!isMergeConvert)
                    {
                        // Layers are appended unchanged even when their names repeat. ReseFID
                        // resolves the repeated names after the loop.
                        featureLayerCollection.AddRange(fLayers);
                    }
                    else
                    {
                        foreach (var fl in fLayers.FeatureLayers)
                        {
                            // The first layer already collected under the same name, ignoring
                            // case, receives the new features. As a result, later paths add into
                            // the layer object that came from the earliest path.
                            var fl2 = featureLayerCollection.FeatureLayers.FirstOrDefault(m => m.LayerName.Equals(fl.LayerName, StringComparison.OrdinalIgnoreCase));
                            if (fl2 != null)
                            {
                                fl2.AddFeatures(fl.Features);
                            }
                            else
                            {
                                featureLayerCollection.FeatureLayers.Add(fl);
                            }
                        }
                        // Data tables are combined by name in the same way. DataTable.Merge adds
                        // the incoming rows into the table already collected.
                        foreach (var d in fLayers.DataTables)
                        {
                            var d2 = featureLayerCollection.DataTables.FirstOrDefault(m => m.TableName.Equals(d.TableName, StringComparison.OrdinalIgnoreCase));
                            if (d2 != null)
                            {
                                d2.Merge(d);
                            }
                            else
                            {
                                featureLayerCollection.DataTables.Add(d);
                            }
                        }
                    }
                    _readSuccesses.Add(true);
                }
                catch (Exception ex)
                {
                    // A failed path still contributes the Reader's logs. The error entry is built
                    // from the outer message, attached to the inner exception when there is one.
                    _readSuccesses.Add(false);
                    this._readLogs.AddRange(Reader.Logs);
                    if (ex.InnerException != null)
                        this._readLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                    else
                        this._readLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }

                if (IsDbUrl(file))
                    this._readLogs.AddLog("读取数据库完成。", LogLevel.Info);
                else
                    this._readLogs.AddLog("读取文件完成。" + file, LogLevel.Info);
            }
            // Layers that ended up with the same name, ignoring case, are renamed before the
            // collection is returned.
            ReseFID(featureLayerCollection);
            return featureLayerCollection;
        }

        /// <summary>
        /// 置FID
        /// </summary>
        /// <param name="fc"></param>
        private void ReseFID(FeatureLayerCollection fc)
        {
            // For each name, every layer but one gets a "#n" suffix and keeps its old name in
            // SourceLayerName. Layers with a null name never match and are left alone.
            var fls = fc.FeatureLayers;
            var names = fls.Select(m => m.LayerName).Distinct();
            foreach (var layerName in names)
            {
                // This query is lazy and is evaluated again on every Count and ElementAt call.
                // Once a layer is renamed it no longer matches, so each pass of the loop below
                // reaches a different layer.
                var fls2 = fls.Where(m => m.LayerName != null && m.LayerName.Equals(layerName, StringComparison.OrdinalIgnoreCase));
                int len = fls2.Count();
                if (len > 1)
                {
                    for (int i = 1; i < len; i++)
                    {
                        // Each pass renames the last layer that still matches. For three layers A,
                        // B and C named "Roads", the first pass turns C into "Roads#1", the second
                        // turns B into "Roads#2", and A keeps "Roads".
                        var featureLayer = fls2.ElementAt(fls2.Count() - 1);
                        featureLayer.SourceLayerName = featureLayer.LayerName;
                        featureLayer.LayerName = featureLayer.LayerName + "#" + i.ToString();
                    }
                }
            }
            
        }

        /// <summary>
        /// Tries the paths in order until the Reader produces a non-null Info. Exceptions are
        /// swallowed, so a bad path just moves on to the next one. An empty or null list returns at
        /// once and leaves Info unchanged.
        /// </summary>
        public virtual void ReadInfo(params string[] filePaths)
        {
            if (filePaths == null || filePaths.Length == 0)
                return;
            foreach (var path in filePaths)
            {
                try
                {
                    Reader.ReadInfo(path);
                    // Info is overwritten on every attempt that does not throw, including with
                    // null. If no path yields Info, the last successful attempt decides the final
                    // value.
                    this._info = this.Reader.Info;
                    if (_info != null)
                    {
                        break;
                    }
                }catch(Exception){
                }
            }
        }

        protected void Reader_Progress(object sender, ProgressEventArgs e)
        {
            // The original sender is passed through, so subscribers see the Reader as the source
            // and not this model.
            if (ReadProgress != null) ReadProgress(sender, e);
        }

        #endregion

        #region IWriter接口
        /// <summary>
        /// 编写进度改变事件处理程序。
        /// </summary>
        public event ProgressEventHandler WriteProgress;

        protected LogCollection _writeLogs;
        public LogCollection WriteLogs { get { return this._writeLogs; } }

        protected FeatureLayerCollection _writedFeatureLayerCollection;

        /// <summary>
        /// 将图层集合编写为文件或文件集。
        /// </summary>
        /// <param name="filePath">文件或文件集路径。\（读取sqlserver数据库，用json格式描述连接字符串） </param>
        /// <param name="featureLayerCollection">图层集合。</param>
        /// <param name="coordTrans">坐标转换。</param>
        /// <returns>是否操作成功。</returns>
        public virtual bool Write(string filePath, FeatureLayerCollection featureLayerCollection, CoordTrans coordTrans = null)
        {
            
            // Write logs are reset on each call. The written-layer collection is not reset and
            // keeps accumulating.
            this._writeLogs = new LogCollection();

            var success = false;
            // For a database target, the start message names the layer only when exactly one layer
            // is being written.
            if (IsDbUrl(filePath))
            {
                if (featureLayerCollection != null && featureLayerCollection.FeatureLayers.Count == 1)
                {
                    string layerName = featureLayerCollection.FeatureLayers[0].LayerName;
                    this._writeLogs.AddLog("开始导出数据库图层:" + layerName, LogLevel.Info);
                }
                else
                {
                    this._writeLogs.AddLog("开始导出数据库图层...", LogLevel.Info);
                }
            }
            else
            {
                // 不是文件夹的话
                if (!System.IO.Directory.Exists(filePath))
                    this._writeLogs.AddLog("开始导出文件:" + filePath, LogLevel.Info);
            }
            try
            {
                // Duplicate names in the caller's collection are renamed in place before writing,
                // so the caller sees the "#n" suffixes afterwards. A null collection makes this
                // throw inside the try, which turns it into a logged failure that returns false.
                ReseFID(featureLayerCollection);
                if (this._writedFeatureLayerCollection == null)
                    this._writedFeatureLayerCollection = new FeatureLayerCollection();
                // Whatever the Writer returns for this call is added to the running collection of
                // everything written by this instance.
                this._writedFeatureLayerCollection.AddRange(this.Writer.Write(filePath, featureLayerCollection, coordTrans));
                this._writeLogs.AddRange(this.Writer.Logs);
                success = true;
            }
            catch (Exception ex)
            {
                // On failure the Writer's own logs are kept first and the exception entry follows
                // them, the same pattern Read uses.
                this._writeLogs.AddRange(this.Writer.Logs);
                if (ex.InnerException != null)
                    this._writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    this._writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                success = false;
            }

            // The completion message uses the same database or file test as the start message. A
            // path that is an existing directory gets neither message.
            if (IsDbUrl(filePath))
            {
                if (featureLayerCollection != null && featureLayerCollection.FeatureLayers.Count == 1)
                {
                    string layerName = featureLayerCollection.FeatureLayers[0].LayerName;
                    this._writeLogs.AddLog("导出数据库图层完成:" + layerName, LogLevel.Info);
                }
                else
                {
                    this._writeLogs.AddLog("导出数据库图层完成。", LogLevel.Info);
                }
            }
            else
            {
                if (!System.IO.Directory.Exists(filePath))
                    this._writeLogs.AddLog("导出文件完成:" + filePath, LogLevel.Info);
            }
            return success;
        }

        /// <summary>
        /// 将图层编写到文件。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        /// <param name="featureLayer">图层。</param>
        /// <param name="coordTrans">坐标转换。</param>
        /// <returns>是否操作成功。</returns>
        public virtual bool Write(string filePath, FeatureLayer featureLayer, CoordTrans coordTrans = null)
        {
            // The single layer is wrapped in a new collection so it goes through the same logging,
            // renaming and Writer path as a collection write. The return value is that of the
            // collection overload.
            var featureLayerCollection = new FeatureLayerCollection();
            featureLayerCollection.FeatureLayers.Add(featureLayer);
            return this.Write(filePath, featureLayerCollection, coordTrans);
        }

        /// <summary>
        /// 编写文件进度处理事件处理程序。
        /// </summary>
        /// <param name="sender">事件源。</param>
        /// <param name="e">事件参数。</param>
        protected void Writer_Progress(object sender, ProgressEventArgs e)
        {
            if (WriteProgress != null) WriteProgress(sender, e);
        }

        #endregion

        #region 静态属性和方法

        /// <summary>
        /// The list is built on first access and the same instances are then shared by every
        /// caller. Their Reader, Writer, logs and written layers are therefore shared too.
        /// </summary>
        private static List<FileFormatModel> _fileFormats;
        /// <summary>
        /// 获取支持处理的格式字符串集合。
        /// </summary>
        public static List<FileFormatModel> FileFormats
        {
            get
            {
                if (_fileFormats == null)
                {
                    // The order matters, because GetFormat returns the first entry whose extension
                    // matches.
                    _fileFormats = new List<FileFormatModel>()
                    {
                        new SHPFormatModel(),
                        new GDBFormatModel(),
                        new DWGFormatModel(),
                        new KMLFormatModel(),
                        new Excel2007FormatModel(),
                        new Excel2007WKTFormatModel(),
                        new GeoJSONFormatModel(),
                        new GPXFormatModel(),
                        new SqlServerFormatModel(),
                        new MySqlFormatModel(),
                        new PostgreSqlFormatModel(),
                        new KMZFormatModel(),
                        new DXFFormatModel(),
                        new Excel2003FormatModel(),
                        new Excel2003WKTFormatModel(),
                        new TXTFormatModel(),
                        new CSVFormatModel(),
                        new DATFormatModel(),
                        new GeoJSONExtFormatModel(),

                        new TifFormatModel(),
                        new ImgFormatModel(),
                        new BmpFormatModel(),
                        new JpgFormatModel(),
                        new PngFormatModel(),
                        new TiffFormatModel(),
                        new PDFFormatModel(),
                        new ImageFormatModel(System.Drawing.Imaging.ImageFormat.Jpeg)

                    };
                }
                return _fileFormats;
            }
        }

        /// <summary>
        /// 获取相关格式名字。
        /// </summary>
        /// <param name="extension">格式包含的扩展名</param>
        /// <returns>相关格式名字。</returns>
        public static string GetName(string extension)
        {
            // Returns null when no registered format has the extension.
            var format = GetFormat(extension);
            if (format == null) return null;
            return format.Name;
        }

        /// <summary>
        /// 获取相关格式文件。
        /// </summary>
        /// <param name="extension">格式包含的扩展名</param>
        /// <returns>相关格式文件。</returns>
        public static FileFormatModel GetFormat(string extension)
        {
            // Extensions are compared ignoring case and the first match in registry order wins.
            // The result is null when nothing matches.
            return FileFormats.FirstOrDefault(m => m.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 通过文件格式集获取对话框筛选字符串。
        /// </summary>
        /// <param name="fileFormats">文件格式集。</param>
        /// <returns>对话框筛选字符串。</returns>
        public static string GetFilterString(IEnumerable<IFileFormat> fileFormats)
        {
            // Builds a standard file-dialog filter from description and pattern pairs separated by
            // "|". It has two combined entries followed by one entry per format.
            if (fileFormats == null) return null;
            StringBuilder sb = new StringBuilder();
            StringBuilder sb0 = new StringBuilder();
            StringBuilder sb1 = new StringBuilder();

            sb0.Append("所有支持格式|");
            foreach (var fileFormat in fileFormats)
            {
                // The patterns are collected twice: once for the "所有支持格式" entry and once for the
                // "所有格式" entry. Both entries list the same extensions.
                sb0.Append("*" + fileFormat.Extension + ";");
                sb1.Append("*" + fileFormat.Extension + ";");

                sb.Append(GetFilterString(fileFormat) + "|");
            }
            // The builder always holds at least the prefix, so this removes the trailing ";" after
            // the last pattern, or the prefix's "|" when there are no formats.
            if (sb0.Length > 0) sb0.Remove(sb0.Length - 1, 1);
            sb0.Append("|");
            if (sb1.Length > 0) sb1.Remove(sb1.Length - 1, 1);

            if (sb.Length > 0) sb.Remove(sb.Length - 1, 1);
            // For formats "A" with ".a" and "B" with ".b", the result is
            // "所有支持格式|*.a;*.b|所有格式|*.a;*.b|A(.a)|*.a|B(.b)|*.b".
            sb.Insert(0, sb0.Append("所有格式|").Append(sb1).Append("|"));
            return sb.ToString();
        }

        /// <summary>
        /// 通过文件格式获取对话框筛选字符串。
        /// </summary>
        /// <param name="fileFormat">文件集。</param>
        /// <returns>对话框筛选字符串。</returns>
        public static string GetFilterString(IFileFormat fileFormat)
        {
            if (fileFormat == null) return null;
            // Produces one description and pattern pair, for example "A(.a)|*.a". The result is
            // null when the format is null.
            return fileFormat.Name + "(" + fileFormat.Extension + ")" + "|*" + fileFormat.Extension;
        }

        #endregion

        #region 通知属性变化
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void Notify(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var pcEvent = this.PropertyChanged;
            if (pcEvent != null)
                pcEvent(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
