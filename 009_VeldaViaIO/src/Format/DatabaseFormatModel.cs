/*
 * Describes a database-backed vector format addressed by a connection string rather than a file
 * path. Each method forwards to the assigned Reader. Layer reads go through the general reader
 * members. Database names and connection tests first cast the Reader to DatabaseReader, so for
 * those three calls the Reader must be a DatabaseReader.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.Format
{
    public class DatabaseFormatModel : FileFormatModel
    {
        /// <summary>
        /// This parameterless form leaves the name, extension and flags to the base class defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseFormatModel()
            : base() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseFormatModel(string name,string extension,bool isSingleFile,
            bool isInputEnabled = true, bool isOutputEnabled = true) 
            : base(name, extension, isSingleFile, isInputEnabled, isOutputEnabled) { }

        /// <summary>
        /// <![CDATA[默认输出格式：GDB（名称：ESRI GDB）]]>
        /// </summary>
        public override FileFormatModel DefaultOutputFormat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return FileFormatModel.GetFormat("GDB");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FeatureLayerCollection Read(string connStr, List<string> layerNames)
        {
            // Wraps the single connection string in a one-element array and passes false as the
            // first argument to the base Read overload.
            return Read(false, new string[] { connStr }, layerNames);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> ReadLayerNames(string connStr)
        {
            return Reader.ReadLayerNames(connStr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, KeyValuePair<string, int>> ReadLayerInfos(string connStr, List<string> layerNames)
        {
            return Reader.ReadLayerInfos(connStr, layerNames);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> ReadDatabaseNames(string connStr)
        {
            // The cast gives null if the Reader is not a DatabaseReader, so the call then cannot
            // reach a database reader.
            return (Reader as DatabaseReader).ReadDatabaseNames(connStr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadDatabaseName(string connStr)
        {
            return (Reader as DatabaseReader).ReadDatabaseName(connStr);
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        /// <param name="connStr"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TestConnection(string connStr, out string errMsg)
        {
            // Passes errMsg through to the DatabaseReader's test and returns its result unchanged.
            return (Reader as DatabaseReader).TestConnection(connStr, out errMsg);
        }
    }
}
