/*
 * Pulls the embedded binary glTF payload out of a .b3dm tile and writes it unchanged as a .glb
 * file. The constructor records the source path, Convert checks the requested format, and ToGLB
 * reads the tile and writes the payload; no other output format is produced.
 */
using B3dm.Tile;
using VeldaVia.IO._3D;
using System;
using System.IO;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// B3DM 文件转换器。
    /// </summary>
    public partial class B3dmConverter : FileFormat3D
    {
        #region Constrution and Properties

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="b3dmFilePath">.b3dm格式文件路径</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public B3dmConverter(string b3dmFilePath) : this()
        {
            // The path is only stored here; the file is opened later, on each call to ToGLB.
            this.b3dmFilePath = b3dmFilePath;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// B3dm文件可以转换为到Glb文件。
        /// </summary>
        /// <param name="outputFilename"></param>
        /// <param name="exportFormatId"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // A leading dot is stripped and the rest lowercased, so ".GLB" becomes "glb"; a format
            // given without a dot is compared exactly as passed.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }
            // Any format other than glb returns false without touching the file system.
            if (exportFormatId != "glb")
            {
                return false;
            }
            return ToGLB(outputFilename);
        }

        /// <summary>
        /// Glb文件转换。
        /// </summary>
        /// <param name="outputFilename"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ToGLB(string outputFilename)
        {
            // File.OpenRead and File.WriteAllBytes throw on failure, so a missing input or
            // unwritable output ends in an exception rather than a false result.
            using (var fileStream = File.OpenRead(b3dmFilePath))
            {
                var b3dm = B3dmReader.ReadB3dm(fileStream);
                File.WriteAllBytes(outputFilename, b3dm.GlbData);
                fileStream.Close();
                
                // Success means the written file exists and holds at least one byte.
                return File.Exists(outputFilename)&&new FileInfo(outputFilename).Length>0;
            }
        }

        #endregion
    }

}
