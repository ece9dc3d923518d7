/*
 * Converts a GLB file, whose path is held in _filename, into glTF or OBJ through SharpGLTF, or
 * into b3dm by wrapping its raw bytes. FBX, IFC and WRL output is passed to
 * Common.Model2ModelByAssimp. Convert maps the format id to one private writer. Each writer
 * reports success only when the output file exists and is non-empty. The Draco and Pack
 * compression helpers reset the write log and catch exceptions the same way the base Convert does.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using B3dm.Tile;
using glTFLoader.Schema;
using VeldaVia.IO.Base;
using VeldaVia.Log;
using SharpGLTF;
using SharpGLTF.Schema2;
using Xbim.Gltf.IO;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// glb格式
    /// </summary>
    public partial class GLBConverter : FileFormat3D
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="gltfFilePath">读取的GLTF文件路径</param>
        public GLBConverter(string gltfFilePath) : this()
        {
            // Setting the path here lets the two-argument Convert be called directly; the
            // three-argument Convert would set it again anyway.
            _filename = gltfFilePath;
        }

        /// <summary>
        /// 转换模型至其他格式
        /// </summary>
        /// <param name="outputFilename">输出文件</param>
        /// <param name="exportFormatId">格式</param>
        /// <returns>操作状态</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // Only an id with a leading dot is stripped and lowercased. ".GLTF" becomes "gltf",
            // but "GLTF" stays as it is, reaches default and returns false.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }
            switch (exportFormatId)
            {
                case "gltf":
                    {
                        return ToGLTF(outputFilename);
                    }
                case "obj":
                    {
                        return ToOBJ(outputFilename);
                    }
                case "b3dm":
                    {
                        return ToB3dm(outputFilename);
                    }
                case "fbx":
                case "ifc":
                case "wrl":
                    {
                        // The normalized id, for example "fbx", is passed on as the target format.
                        return Common.Model2ModelByAssimp(_filename, outputFilename, exportFormatId);
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// 使用Draco工具压缩glb
        /// </summary>
        /// <param name="inputFile">输入文件</param>
        /// <param name="outputFile">输出文件</param>
        /// <param name="compressionLevel">压缩比例1-10</param>
        /// <returns>操作结果</returns>
        public bool CompressByDraco(string inputFile, string outputFile, int compressionLevel = 5)
        {
            // Works on the given paths, not on _filename. compressionLevel is passed through
            // unchanged, and any exception is logged and turned into false.
            bool result = false;
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog("开始Draco压缩：" + _filename);
                result = Common.CompressGltfByDraco(inputFile, outputFile, compressionLevel);
                _writeLogs.AddLog("结束Draco压缩：" + _filename);
            }
            catch (Exception e)
            {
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
        /// 使用三维切片自有工具压缩glb
        /// </summary>
        /// <param name="inputFile">输入文件</param>
        /// <param name="outputFile">输出文件</param>
        /// <returns>操作结果</returns>
        public bool CompressByPack(string inputFile, string outputFile)
        {
            // Same log reset and exception handling as CompressByDraco, but
            // Common.CompressGltfByPack takes no level.
            bool result = false;
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog("开始Pack压缩：" + _filename);
                result = Common.CompressGltfByPack(inputFile, outputFile);
                _writeLogs.AddLog("结束Pack压缩：" + _filename);
            }
            catch (Exception e)
            {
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

        private bool ToOBJ(string outputFilename)
        {
            // Loads through SharpGLTF and writes Wavefront OBJ. Success is judged by the output
            // file on disk, not by the save call.
            var model = ModelRoot.Load(_filename);
            Toolkit.SaveAsWavefront(model, outputFilename);
            return File.Exists(outputFilename) && (new FileInfo(outputFilename)).Length > 0;
        }

        private bool ToGLTF(string outputFilename)
        {
            // Re-saves the loaded model in glTF form; the size check only confirms that a
            // non-empty file was written.
            var model = ModelRoot.Load(_filename);
            model.SaveGLTF(outputFilename);
            return File.Exists(outputFilename) && (new FileInfo(outputFilename)).Length > 0;
        }

        /// <summary>
        /// The GLB is read as raw bytes and given to B3dm, whose ToBytes output is written as-is.
        /// Exceptions from reading or writing propagate to the catch in the base Convert.
        /// </summary>
        private bool ToB3dm(string outputFilename)
        {
            // Load glb bytes
            byte[] glb = File.ReadAllBytes(_filename);

            // Create b3dm instance from glb
            var b3dm = new B3dm.Tile.B3dm(glb);

            // Get b3dm as byte array
            byte[] content = b3dm.ToBytes();

            // Save
            File.WriteAllBytes(outputFilename, content);

            return File.Exists(outputFilename) && (new FileInfo(outputFilename)).Length > 0;
        }
    }
}
