/*
 * Converts a glTF file, whose path is held in _filename, into GLB or OBJ through SharpGLTF, or
 * into FBX, IFC or WRL through Common.Model2ModelByAssimp. It also offers the same Draco and Pack
 * compression helpers as GLBConverter. Convert picks one writer from the format id, and each
 * writer decides success by checking that the output file exists and is non-empty. There is no
 * b3dm branch here, so "b3dm" falls to default and returns false.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using B3dm.Tile;
using glTFLoader.Schema;
using VeldaVia.IO.Base;
using VeldaVia.Log;
using NetGltf;
using NetGltf.Deserialization;
using NetGltf.Serialization;
using SharpGLTF;
using SharpGLTF.Schema2;
using Xbim.Gltf.IO;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// gltf格式
    /// </summary>
    public partial class GLTFConverter : FileFormat3D
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="gltfFilePath">读取的GLTF文件路径</param>
        public GLTFConverter(string gltfFilePath) : this()
        {
            // Sets the input path that every writer below reads.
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
            // Only a dotted id is normalized. ".GLB" becomes "glb", while an undotted uppercase id
            // reaches default and returns false.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }
            switch (exportFormatId)
            {
                case "glb":
                    {
                        return ToGLB(outputFilename);
                    }
                case "obj":
                    {
                        return ToOBJ(outputFilename);
                    }
                case "fbx":
                case "ifc":
                case "wrl":
                    {
                        // The Assimp route gets the normalized id, for example "ifc", as its
                        // target format.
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
            // Exceptions from Common.CompressGltfByDraco are logged and turned into false. The log
            // is replaced first, so it holds only this run.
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
            // Same pattern as CompressByDraco, using Common.CompressGltfByPack with no level
            // argument.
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
            // Loaded with SharpGLTF and written as Wavefront OBJ. A missing or empty output file
            // counts as failure.
            var model = ModelRoot.Load(_filename);
            Toolkit.SaveAsWavefront(model, outputFilename);
            return File.Exists(outputFilename) && ( new FileInfo(outputFilename)).Length >0;
        }

        private bool ToGLB(string outputFilename)
        {
            // The model is loaded from glTF and written as a single binary GLB. Success again
            // depends only on a non-empty output file.
            var model =ModelRoot.Load(_filename);
            model.SaveGLB(outputFilename);
            return File.Exists(outputFilename) && (new FileInfo(outputFilename)).Length > 0; ;
        }

    }
}
