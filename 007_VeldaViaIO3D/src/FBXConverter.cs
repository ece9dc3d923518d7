/*
 * Converts one FBX file, whose path the constructor stores in the inherited filename field, to
 * STP, STEP, IGS, OBJ or DAE through Common.Model2ModelByAssimp. Unsupported targets return false
 * before any conversion runs.
 */
using VeldaVia.IO.Base;
using System;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// FBX 模型格式转换
    /// </summary>
    public partial class FBXConverter : FileFormat3D
    {
        /// <summary>
        /// 创建一个新的FBX转换器
        /// </summary>
        /// <param name="fbxFilePath">FBX文件路径</param>
        public FBXConverter(string fbxFilePath) : this()
        {
            filename = fbxFilePath;
        }

        /// <summary>
        /// 将FBX文件转换为其他格式
        /// </summary>
        /// <param name="outputFilename">输出文件名（包含路径和扩展名）</param>
        /// <param name="exportFormatId">目标格式ID</param>
        /// <returns>转换是否成功</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // An extension such as ".Dae" is reduced to "dae". Without a leading dot no
            // lowercasing happens, so the ID must already match the Schema3D constant.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId=exportFormatId.Substring(1, exportFormatId.Length-1).ToLower();
            }

            if (exportFormatId != Schema3D.STP && exportFormatId != Schema3D.STEP && exportFormatId != Schema3D.IGS && exportFormatId != Schema3D.OBJ && exportFormatId != Schema3D.DAE)
            {
                return false;
            }
            return Common.Model2ModelByAssimp(filename, outputFilename, exportFormatId);
        }
    }
}
