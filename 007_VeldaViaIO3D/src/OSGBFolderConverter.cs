/*
 * Converts a folder of OSGB data through _3DTileHelper.OSGB23DTiles; here filePath names a
 * directory, not a file.
 */
using System.IO;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// OSGBConverter
    /// </summary>
    public partial class OSGBFolderConverter : FileFormat3D
    {
        /// <summary>
        /// OSGBConverter
        /// </summary>
        /// <param name="osgbFilePath">OSGB模型文件Path</param>
        public OSGBFolderConverter(string osgbFilePath) : this()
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
            if (exportFormatId.StartsWith(".")) //.glb .ifc
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            // The ID is lowercased again, so "3DT" and ".3DT" both match. The helper runs only
            // when the ID is 3dt and the folder exists; otherwise false is returned without doing
            // any work.
            return exportFormatId.ToLower() == "3dt" && Directory.Exists(filePath) 
                && _3DTileHelper.OSGB23DTiles(this.filePath, outputFilename);
        }
    }
}
