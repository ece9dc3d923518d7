/*
 * Converts a 3DS model to another model format by passing its path, the output path and the format
 * id to Common.Model2ModelByAssimp. Only obj, gltf, ifc, stl and ply are passed on; any other id
 * returns false without running the conversion.
 */
using VeldaVia.IO.Base;
using System;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// 用于模型转换类
    /// </summary>
    public class _3DSConverter : FileFormat3D
    {
        /// <summary>
        /// _3DSConverter构造函数
        /// </summary>
        /// <param name="_3dsFilePath">待转换的3DS格式模型文件</param>
        public _3DSConverter(string _3dsFilePath) : base()
        {
            this.filename = _3dsFilePath;
        }

        /// <summary>
        /// 执行模型转换函数
        /// </summary>
        /// <param name="outputFilename">输出模型文件路径</param>
        /// <param name="exportFormatId">输出模型文件格式ID</param>
        /// <returns>成功失败</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // A leading dot is stripped and the rest lowercased, but an id given without a dot is
            // compared as is, so "OBJ" fails while ".OBJ" matches.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            return (exportFormatId == "obj" || exportFormatId == "gltf" ||
                exportFormatId == "ifc" || exportFormatId == "stl" ||
                exportFormatId == "ply") && Common.Model2ModelByAssimp(this.filename, outputFilename, exportFormatId);
        }
    }
}
