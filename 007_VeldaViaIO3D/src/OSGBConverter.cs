/*
 * Converts an OSGB model into OBJ or GLB by running external tools from the Obj2Osgb folder under
 * the application base directory. Convert strips a leading dot and sends "obj" to ToOBJ and "glb"
 * to ToGLB, and any other ID returns false. ToGLB builds on ToOBJ: it writes an intermediate OBJ
 * into a temporary folder and passes that file to OBJConverter for the GLB step.
 */
using System;
using System.IO;
using VeldaVia.IO.Base;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// OSGBConverter
    /// </summary>
    public partial class OSGBConverter : FileFormat3D
    {
        /// <summary>
        /// OSGBConverter
        /// </summary>
        /// <param name="osgbFilePath">OSGB模型文件Path</param>
        public OSGBConverter(string osgbFilePath) : this()
        {
            this.filePath = osgbFilePath;
        }

        /// <summary>
        /// 转换模型
        /// </summary>
        /// <param name="outputFilename">outputFilename</param>
        /// <param name="exportFormatId">exportFormatId</param>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // As in the other converters, only dotted IDs are lowercased.
            if (exportFormatId.StartsWith(".")) //.glb .ifc
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }
            switch (exportFormatId)
            {
                case "obj":
                    return ToOBJ(outputFilename);

                case "glb":
                    return ToGLB(outputFilename);

                default: break;
            }
            return false;
        }

        /// <summary>
        /// 新Mesh模型OSGB转OBJ
        /// </summary>
        /// <param name="outputFile">转换输出的OBJ文件</param>
        private bool ToOBJ(string outputFile)
        {
            // Null paths, or paths containing invalid path characters, are refused before they are
            // quoted into a command line.
            if (this.filePath is null || outputFile is null
                || this.filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0
                || outputFile.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            //模型格式转换 
            string cmdstring = string.Format("convert.bat \"{0}\" \"{1}\"", this.filePath, outputFile);
            // The cd /d command moves to the Obj2Osgb folder, changing drive if needed, before
            // convert.bat runs.
            CmdHelper.RunCmd(string.Format("cd /d {0}Obj2Osgb", AppDomain.CurrentDomain.BaseDirectory), cmdstring);
            string muvFile = Path.ChangeExtension(outputFile, ".mvt");
            // A second pass writes a rotated copy of the output to a .mvt file beside it; that copy
            // then replaces the output and is deleted.
            string cmdstring2 = string.Format("objtranslate.exe \"{0}\" \"{1}\" -r 0 0 -90", outputFile, muvFile);
            CmdHelper.RunCmd(string.Format("cd /d {0}Obj2Osgb", AppDomain.CurrentDomain.BaseDirectory), cmdstring2);
            // If the rotation pass produced no file or an empty one, the unrotated output from
            // convert.bat stays in place.
            if (File.Exists(muvFile) && new FileInfo(muvFile).Length > 0)
            {
                File.Copy(muvFile, outputFile, true);
            }
            File.Delete(muvFile);
            return File.Exists(outputFile) && new FileInfo(outputFile).Length > 0;
        }

        private bool ToGLB(string outputFilename)
        {
            // A random file name without its extension names a fresh folder under the system temp
            // path; e.g. output city.glb gives an intermediate city.obj inside that folder.
            var tempName = Path.GetFileNameWithoutExtension(Path.GetRandomFileName());
            var folder = Path.Combine(Path.GetTempPath(), tempName);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var outputVal = Path.GetFileName(Path.ChangeExtension(outputFilename, ".obj"));
            outputVal = Path.Combine(folder, outputVal);
            if (ToOBJ(outputVal))
            {
                OBJConverter objConverter = new OBJConverter();
                // The temporary folder and its contents are removed whether or not the GLB step
                // succeeds, and the result follows the OBJConverter call.
                if (objConverter.Convert(outputVal, outputFilename, ".glb"))
                {
                    Directory.Delete(folder, true);
                    return true;
                }
                else
                {
                    Directory.Delete(folder, true);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
