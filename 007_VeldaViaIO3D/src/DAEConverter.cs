/*
 * Wraps one DAE (COLLADA) file path and converts it to IFC, OBJ, IGS, STP or STEP. It does this by
 * handing the stored source path, the output path and the format ID to Common.Model2ModelByAssimp.
 * Any other target returns false without touching files.
 */
using VeldaVia.IO.Base;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// DAE 模型格式转换
    /// </summary>
    public partial class DAEConverter : FileFormat3D
    {
        /// <summary>
        /// 创建一个新的DAE(COLLADA)转换器
        /// </summary>
        /// <param name="daeFilePath">DAE文件路径</param>
        public DAEConverter(string daeFilePath) : this()
        {
            filename = daeFilePath;
        }

        /// <summary>
        /// 转换文件
        /// </summary>
        /// <param name="outputFilename">输出文件名</param>
        /// <param name="exportFormatId">目标格式ID</param>
        /// <returns>转换是否成功</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // A leading dot is stripped and the rest lowercased, so ".OBJ" becomes "obj". An ID
            // given without a dot is compared exactly as passed.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            if (exportFormatId != Schema3D.IFC &&
                exportFormatId != Schema3D.OBJ &&
                exportFormatId != Schema3D.IGS &&
                exportFormatId != Schema3D.STP &&
                exportFormatId != Schema3D.STEP)
            {
                return false;
            }
            return Common.Model2ModelByAssimp(filename, outputFilename, exportFormatId);
        }
    }
}
