/*
 * Describes a 3D file format (name, extension, single-file, folder and input/output flags) and
 * keeps a lazily built static registry of one converter instance per supported format, which the
 * static lookups GetFormat, GetName and ModelFormats search by extension. A conversion starts at
 * the three-argument Convert. It stores the input path in the shared _filename field, opens a
 * fresh write log and hands off to the two-argument Convert that each converter overrides.
 * Failures are caught and logged rather than thrown. Every property setter raises PropertyChanged
 * through Notify, and GetFilterString builds file dialog filter strings from a set of formats.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using B3dm.Tile;
using VeldaVia.IO.Base;
using NetGltf;
using NetGltf.Deserialization;
using NetGltf.Serialization;
using Xbim.Gltf.IO;
using VeldaVia.Log;
using SharpGLTF.Schema2;
using SharpGLTF;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// 基本文件格式类
    /// </summary>
    public partial class FileFormat3D : IFileFormat
    {
        private string _name;
        /// <summary>
        /// 输入的文件
        /// </summary>
        protected string _filename;
        private string _extension;
        /// <summary>
        /// Shared by all instances. It is assigned only inside the FileFormats getter, under a null
        /// check, so every caller after the first read gets the same converter objects.
        /// </summary>
        private static List<FileFormat3D> _fileFormats;
        /// <summary>
        /// ExportFormat passes each id to GetFormat, so an id is only useful if it equals some
        /// registered format's Extension, compared ignoring case.
        /// </summary>
        private List<string> _exportFormatIds;
        private bool _isSingleFile;
        private bool _isRasterFile;
        private bool _isFolder;
        private bool _isInputEnabled;
        private bool _isOutputEnabled;
        /// <summary>
        /// 读取过程
        /// </summary>
        protected LogCollection _readLogs;
        /// <summary>
        /// 写入过程
        /// </summary>
        protected LogCollection _writeLogs;
        /// <summary>
        /// 数据变更通知
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 读取进度通知
        /// </summary>
        public event ProgressEventHandler ReadProgress;
        /// <summary>
        /// 写入进度通知
        /// </summary>
        public event ProgressEventHandler WriteProgress;
        /// <summary>
        /// 构造函数
        /// </summary>
        public FileFormat3D()
        {
            _exportFormatIds = new List<string>();
            // Input and output both default to enabled; the named-argument constructor then
            // overwrites them with its own arguments.
            _isInputEnabled = true;
            _isOutputEnabled = true;
            // Runs on every construction, including for each converter the FileFormats registry
            // creates.
            ValideAssembly.ValideCallingAssembly();
            // Each instance owns its own logs. Convert and the compress methods replace _writeLogs
            // on every run, so WriteLogs holds only the latest operation's entries.
            _readLogs = new LogCollection();
            _writeLogs = new LogCollection();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">格式名称</param>
        /// <param name="extension">格式后缀</param>
        /// <param name="isSingleFile">是否是单文件</param>
        /// <param name="isFolder">是否是文件夹格式</param>
        /// <param name="isInputEnabled">是否是支持输入</param>
        /// <param name="isOutputEnabled">是否支持输出</param>
        public FileFormat3D(string name, string extension, bool isSingleFile, bool isFolder = false, bool isInputEnabled = true, bool isOutputEnabled = true) : this()
        {
            // The chained this() call has already done the validation call and created the logs
            // before these fields are assigned.
            _name = name;
            _extension = extension;
            _isSingleFile = isSingleFile;
            _isFolder = isFolder;
            _isInputEnabled = isInputEnabled;
            _isOutputEnabled = isOutputEnabled;
        }

        /// <summary>
        /// 格式名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Every setter follows this order: store the field first, then raise
                // PropertyChanged, so listeners that read the property see the new value.
                Notify(nameof(Name));
            }
        }

        /// <summary>
        /// 输入文件
        /// </summary>
        public string InputFilename
        {
            get
            {
                return _filename;
            }
            set
            {
                // Convert assigns _filename directly, so a conversion changes this value without
                // raising PropertyChanged.
                _filename = value;
                Notify(nameof(InputFilename));
            }
        }

        /// <summary>
        /// 格式后缀
        /// </summary>
        public string Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
                Notify(nameof(Extension));
            }
        }

        /// <summary>
        /// 对话框显示的内容
        /// 
        /// </summary>
        public string Display
        {
            get
            {
                // For example, Name "OBJ" and Extension "obj" give "OBJ (*.obj)".
                return Name + @" (*." + Extension + @")";
            }
        }

        /// <summary>
        /// 支持输入的格式
        /// </summary>
        public static List<FileFormat3D> FileFormats
        {
            get
            {
                // The list is built once, on first access. Its order matters because GetFormat
                // returns the first entry whose Extension matches.
                if (_fileFormats == null)
                {
                    _fileFormats = new List<FileFormat3D>() {
                         new OBJConverter(),
                        new FBXConverter(),
                        new IFCConverter(),
                        new OSGBConverter(),
                        new DAEConverter(),
                        new _3DSConverter(),
                        new GLTFConverter(),
                        new GLBConverter(),
                        new B3dmConverter(),
                        new OSGBFolderConverter(),
                        new SHPConverter(),
                        new _3DTilesConverter(),
                        new MBTilesConverter(),
                        new PBFTilesConverter(),
                        new GeoJSONTilesConverter(),
                        new GeoJSONExtTilesConverter(),
                    };
                }

                return _fileFormats;
            }
        }

        /// <summary>
        /// 模型格式
        /// </summary>
        public static List<FileFormat3D> ModelFormats
        {
            get
            {
                // A new list on each call, so callers can change it without touching the registry.
                // It keeps formats that are not folder based, accept input and are not
                // SHPConverter.
                return new List<FileFormat3D>(FileFormats.Where(m=>!m.IsFolder && m.IsInputEnabled && !(m is SHPConverter)));
            }
        }

        /// <summary>
        /// 支持转换的格式
        /// </summary>
        public List<string> ExportFormatIds
        {
            get
            {
                return _exportFormatIds;
            }
            set
            {
                _exportFormatIds = value;
                Notify(nameof(ExportFormatIds));
            }
        }

        /// <summary>
        /// 支持转换的格式
        /// </summary>
        public List<FileFormat3D> ExportFormat
        {
            get
            {
                List<FileFormat3D> exportFormat = new List<FileFormat3D>();
                // Each id is resolved through GetFormat. An id with no matching extension adds a
                // null entry, and the list is rebuilt on every read.
                ExportFormatIds.ForEach(m =>
                {
                    exportFormat.Add(FileFormat3D.GetFormat(m));
                });
                return exportFormat;
            }
        }

        /// <summary>
        /// 是否支持单文件格式
        /// </summary>
        public bool IsSingleFile
        {
            get
            {
                return _isSingleFile;
            }
        set
            {
                _isSingleFile = value;
                Notify(nameof(IsSingleFile));
            }
        }

        /// <summary>
        /// 是否是栅格数据
        /// </summary>
        public bool IsRasterFile 
        {
            get
            {
                return _isRasterFile;
            }
            set
            {
                _isRasterFile = value;
                Notify(nameof(IsRasterFile));
            }
        
        }


        /// <summary>
        /// 是否是文件夹格式
        /// </summary>
        public bool IsFolder
        {
            get
            {
                return _isFolder;
            }
            set
            {
                _isFolder = value;
                Notify(nameof(IsFolder));
            }
        }

        /// <summary>
        /// 是否支持输入
        /// </summary>
        public bool IsInputEnabled 
        {
            get
            {
                return _isInputEnabled;
            }
            set
            {
                _isInputEnabled = value;
                Notify(nameof(IsInputEnabled));
            }
        }

        /// <summary>
        /// 是否支持输出
        /// </summary>
        public bool IsOutputEnabled
        {
            get
            {
                return _isOutputEnabled;
            }
            set
            {
                _isOutputEnabled = value;
                Notify(nameof(IsOutputEnabled));
            }
        }

        /// <summary>
        /// 读取记录
        /// </summary>
        public LogCollection ReadLogs 
        {
            get {
                return _readLogs;
            }
        }

        /// <summary>
        /// 写入记录
        /// </summary>
        public LogCollection WriteLogs
        {
            get
            {
                return _writeLogs;
            }
        }

        /// <summary>
        /// 转换模型至其他格式
        /// </summary>
        /// <param name="inputFilename">输入文件</param>
        /// <param name="outputFilename">输出文件</param>
        /// <param name="exportFormatId">格式</param>
        /// <returns>操作状态</returns>
        public virtual bool Convert(string inputFilename, string outputFilename, string exportFormatId)
        {
            // The path must be stored before dispatch because the overrides read the input from
            // _filename rather than from a parameter.
            _filename = inputFilename;
            bool result = false;
            // A new collection per call drops the entries of earlier conversions.
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog("开始转换：" + inputFilename);
                // Virtual dispatch to the subclass overload. In GLBConverter and GLTFConverter an
                // unsupported format id returns false without throwing.
                result = Convert(outputFilename, exportFormatId);
                _writeLogs.AddLog("结束转换：" + inputFilename);
            }
            catch (Exception e)
            {
                // The inner exception is logged as the cause when one exists, otherwise the
                // exception itself. Either way, false is returned instead of rethrowing.
                if (e.InnerException != null)
                {
                    _writeLogs.AddLog(e.Message, e.InnerException, LogLevel.Error);
                }
                else
                {
                    _writeLogs.AddLog(e.Message, e, LogLevel.Error);
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 根据后缀获取格式名称
        /// </summary>
        /// <param name="extension">后缀</param>
        /// <returns>格式名称</returns>
        public static string GetName(string extension)
        {
            // Null is returned when no registered format has this extension.
            FileFormat3D fileFormat = GetFormat(extension);
            if(fileFormat==null)

            {
                return null;
            }
            return fileFormat.Name;
        }

        /// <summary>
        /// 根据后缀获取格式
        /// </summary>
        /// <param name="extension">后缀</param>
        /// <returns>格式</returns>
        public static FileFormat3D GetFormat(string extension)
        {
            // Case is ignored, so "OBJ" and "obj" find the same entry. The first match in registry
            // order wins, and the result is null when none matches.
            return FileFormats.FirstOrDefault(m => m.Extension.Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 格式名
        /// </summary>
        /// <param name="fileFormats">文件格式集合</param>
        /// <returns>格式名</returns>
        public static string GetFilterString(IEnumerable<IFileFormat> fileFormats)
        {
            // For formats A (obj) and B (fbx), the three builders end as "所有文件(*.obj;*.fbx)",
            // "*.obj;*.fbx" and "A(*.obj)|*.obj|B(*.fbx)|*.fbx". Each loop appends a trailing ";"
            // or "|", which the trims below remove.
            if (fileFormats == null) return null;
            StringBuilder filterBuilder = new StringBuilder();
            StringBuilder allFilterBuilder = new StringBuilder();
            StringBuilder allextensionBuilder = new StringBuilder();
            allFilterBuilder.Append("所有文件(");
            foreach (var item in fileFormats)
            {
                allFilterBuilder.Append("*." + item.Extension + ";");
                allextensionBuilder.Append("*." + item.Extension + ";");
                filterBuilder.Append(GetFilterString(item) + "|");
            }
            if (allFilterBuilder.Length > 0)
            {
                allFilterBuilder.Remove(allFilterBuilder.Length - 1, 1);
            }

            allFilterBuilder.Append(")");
            if (allextensionBuilder.Length > 0)
            {
                allextensionBuilder.Remove(allextensionBuilder.Length - 1, 1);
            }
            if (filterBuilder.Length > 0)
            {
                filterBuilder.Remove(filterBuilder.Length - 1, 1);
            }
            // The combined "all files" pair goes first, giving
            // "所有文件(*.obj;*.fbx)|*.obj;*.fbx|A(*.obj)|*.obj|B(*.fbx)|*.fbx". This keeps the text
            // as an alternating sequence of description and pattern.
            filterBuilder.Insert(0, allFilterBuilder.Append("|").Append(allextensionBuilder).Append("|"));
            return filterBuilder.ToString();
        }

        /// <summary>
        /// 格式名以及后缀
        /// </summary>
        /// <param name="fileFormat">文件格式</param>
        /// <returns>格式名以及后缀</returns>
        public static string GetFilterString(IFileFormat fileFormat)
        {
            if(fileFormat== null) return null;
            // For example, Name "GLB" and Extension "glb" give "GLB(*.glb)|*.glb", one
            // description/pattern pair.
            return fileFormat.Name + @"(*." + fileFormat.Extension + ")|*." + fileFormat.Extension;
        }

        /// <summary>
        /// 通知数据变更
        /// </summary>
        /// <param name="propertyName">变更属性</param>
        public void Notify(string propertyName)
        {
            // Nothing is raised when there are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
    
}
