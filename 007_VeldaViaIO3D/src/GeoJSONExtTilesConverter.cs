/*
 * Converts the stored input to an MBTiles file through VectorTilesHelper, accepts the target
 * format with or without a leading dot, and reports success only when a non-empty output file
 * exists afterwards.
 */
using VeldaVia.IO._3D;
using System;
using System.IO;

namespace VeldaVia.IO._3D
{
    public partial class GeoJSONExtTilesConverter : FileFormat3D
    {
        //
        // 摘要:
        //     代码转换3dtiles
        public GeoJSONExtTilesConverter(string inputFilename)
            : this()
        {
            // Convert passes aq as the source argument to FolderTiles2MBTiles.
            this.aq = inputFilename;
        }

        //
        // 摘要:
        //     Converts this instance to another format.
        //
        // 参数:
        //   outputFilename:
        //
        //   exportFormatId:
        //
        // 返回结果:
        //     true if the service was execute successfully; otherwise, false.
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // For example, ".MBTILES" becomes "mbtiles"; the comparison below ignores case in any
            // event.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            if (string.Equals(exportFormatId, "Mbtiles", StringComparison.OrdinalIgnoreCase))
            {
                VectorTilesHelper.FolderTiles2MBTiles(this.aq, outputFilename);
                if (File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0)
                {
                    return true;
                }
            }

            // Reached for any other format, or when the output file is missing or zero-length.
            return false;
        }
    }
}
