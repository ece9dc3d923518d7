/*
 * Converts one IFC file to glTF, GLB, OBJ, FBX or DAE. glTF and GLB take an xBIM path:
 * CreateGeometry opens the IFC, builds its geometry context and saves it as an .xbim file beside
 * the source. ToGLTF then reopens that file, builds an instanced glTF scene with Xbim.GLTF, and
 * has glTFLoader write it. The other three targets are passed to Common.Model2ModelByAssimp. In
 * the xBIM path, success means a non-empty output file exists afterwards.
 */
using System;
using System.IO;
using VeldaVia.IO.Base;
using Microsoft.Extensions.Logging;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.GLTF;
using Xbim.IO;
using Xbim.ModelGeometry.Scene;
using Xbim.Ifc;
using glTFLoader;
using glTFLoader.Schema;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// IFC 模型格式转换
    /// </summary>
    public partial class IFCConverter : FileFormat3D
    {
        /// <summary>
        /// 创建一个新的IFC转换器
        /// </summary>
        /// <param name="fbxFilePath">IFC文件路径</param>
        public IFCConverter(string fbxFilePath) : this()
        {
            filename = fbxFilePath;
        }

        /// <summary>
        /// 转换文件
        /// </summary>
        /// <param name="outputFilename">输出文件名</param>
        /// <param name="exportFormatId">目标格式ID</param>
        /// <returns>转换是否成功</returns>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            switch (exportFormatId)
            {
                case Schema3D.GLTF:
                    return ToGLTF(outputFilename);
                case Schema3D.GLB:
                    return ToGLTF(outputFilename, true);
                // OBJ, FBX and DAE go through Assimp, which reads the IFC itself; glTF and GLB use
                // xBIM.
                case Schema3D.OBJ:
                case Schema3D.FBX:
                case Schema3D.DAE:
                    return Common.Model2ModelByAssimp(filename, outputFilename, exportFormatId);
                default:
                    return false;
            }
        }

        ///<summary>
        ///Convert to GLTF or GLB
        ///</summary>
        private bool ToGLTF(string gltfFilePath, bool isBinary = false)
        {
            var fileinfo = new FileInfo(filename);
            // The store is opened on the generated .xbim file, not the IFC, so the glTF builder
            // sees geometry that is already computed. The using block releases that store after
            // saving.
            using (var model = IfcStore.Open(CreateGeometry(fileinfo, true, false).FullName))
            {
                var poPartsModel = new Builder();
                var gltf = poPartsModel.BuildInstancedScene(model, XbimMatrix3D.Identity);

                // 根据需求保存为GLB或GLTF
                if (isBinary)
                {
                    glTFLoader.Interface.SaveBinaryModel(gltf, null, gltfFilePath);
                }
                else
                {
                    glTFLoader.Interface.SaveModel(gltf, gltfFilePath);
                }

                // 检查文件是否成功创建
                return File.Exists(gltfFilePath) && new FileInfo(gltfFilePath).Length > 0;
            }
        }

        ///<summary>
        ///Create Geometry
        ///</summary>
        private FileInfo CreateGeometry(FileInfo f, bool mode, bool useAlternativeExtruder)
        {
            // The heuristic provider is set on the static IfcStore factory before Open, so it is a
            // process-wide setting rather than one tied to this model.
            IfcStore.ModelProviderFactory.UseHeuristicModelProvider();
            using (IfcStore model = IfcStore.Open(f.FullName))
            {
                var context = new Xbim3DModelContext(model);
                context.CreateContext(null, mode);
                // The mode flag becomes part of the extension: with mode true, C:\m\house.ifc is
                // saved as C:\m\house.True.xbim.
                var newPath = Path.ChangeExtension(f.FullName, mode + ".xbim");
                model.SaveAs(newPath);
                return new FileInfo(newPath);
            }
        }

        ///<summary>
        ///Convert to OBJ
        ///</summary>
        private bool ToOBJ(string outputFilename)
        {
            // Both paths are wrapped in double quotes on the command line below, so a path that
            // itself contains a quote is rejected with false before anything runs.
            if ((filename ?? "").Contains("\"") || (outputFilename ?? "").Contains("\""))
            {
                return false;
            }
            string ifc2gltfexe = AppDomain.CurrentDomain.BaseDirectory + "3DTools\\Obj2Gltf\\Windows_x64\\Obj2Gltf.exe";
            // On a 32-bit operating system the x86 build of the tool is used instead.
            if (!Environment.Is64BitOperatingSystem)
            {
                ifc2gltfexe = AppDomain.CurrentDomain.BaseDirectory + "3DTools\\Obj2Gltf\\Windows_x86\\Obj2Gltf.exe";
            }
            string error = null;
            string cmd = string.Format("{0} -o \"{1}\" -e \"{2}\"", ifc2gltfexe, filename, outputFilename);
            CmdHelper.RunCmd(cmd, ref error);
            // Success is judged only by a non-empty output file existing after the command
            // returns.
            return File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0;
        }
    }
}
