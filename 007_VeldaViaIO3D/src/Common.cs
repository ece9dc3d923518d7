/*
 * Static helpers that convert and compress 3D model files, either in process through Assimp and
 * NetGltf or by running bundled command-line tools under the application's Tools folder. RunTool
 * starts a tool hidden, collects its standard output and waits for it to exit, and QuoteArgument
 * turns each file path into a single quoted argument for it. The Assimp conversions export to a
 * randomly named file beside the output and move it into place only when the export produced a
 * non-empty file. Each public method reports success as a bool, judged from the tool's text, the
 * output file, or both.
 */
using Assimp;
using VeldaVia.IO._3D;
using VeldaVia.IO.Base;
using NetGltf;
using NetGltf.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace VeldaVia.IO._3D
{
    class Common
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CompressGltfByDraco(string inputFile, string outputFile, int compressionLevel = 5)
        {
            // The tool folder depends on OS bitness: win64 on a 64-bit system, otherwise win32.
            string gltfPipelinePath = AppDomain.CurrentDomain.BaseDirectory + @"Tools\gltf-transform\win64";
            if (!Environment.Is64BitOperatingSystem)
            {
                gltfPipelinePath = AppDomain.CurrentDomain.BaseDirectory + @"Tools\gltf-transform\win32"
                ;
            }
            // The level (1-10, 10 the smallest) sets the encode and decode speed as 10 - level;
            // positions keep 14 bits, normals, texcoords and generic attributes stay fixed at 8.
            // Success needs "DONE" in the tool's stdout and a non-empty output file.
            string output = RunTool(gltfPipelinePath, "gltf-transform.exe", string.Format("draco {0} {1} --method edgebreaker --encode-speed {2} --decode-speed {2} --quantize-position 14  --quantize-normal 8 --quantize-texcoord 8 --quantize-generic 8", QuoteArgument(inputFile), QuoteArgument(outputFile), 10 - compressionLevel));
            return output.Contains("DONE") && File.Exists(outputFile) && new FileInfo(outputFile).Length > 0;
        }

        private static string RunTool(string workingDirectory, string exeName, string arguments)
        {
            // Redirecting output requires UseShellExecute to be false; CreateNoWindow keeps the
            // tool from showing a console.
            using (Process process = new Process
            {
                StartInfo =
                    {
                        WorkingDirectory = workingDirectory,
                        FileName = Path.Combine(workingDirectory, exeName),
                        Arguments = arguments,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }
            })
            {
                process.Start();
                // Standard error is read asynchronously while standard output is read
                // synchronously, so both pipes are drained and the tool cannot block on a full
                // error buffer; only standard output is returned.
                process.BeginErrorReadLine();
                // ReadToEnd returns once the tool closes its output, and WaitForExit then ensures
                // the process has ended before the text is handed back.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Applies Windows command-line quoting: backslashes before a quote are doubled and the
        /// quote escaped, and trailing backslashes are doubled so they don't escape the closing
        /// quote; for example C:\out\ becomes "C:\out\\" and a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool CompressGltfByPack(string inputFile, string outputFile)
        {

            // The tool's text output is ignored; success is judged only from the output file,
            // checked after a half-second pause.
            RunTool(AppDomain.CurrentDomain.BaseDirectory + @"Tools\gltfpack", "gltfpack.exe", string.Format("-i {0} -o {1} -cc -si 1.0", QuoteArgument(inputFile), QuoteArgument(outputFile)));
            Thread.Sleep(500);
            return File.Exists(outputFile) && new FileInfo(outputFile).Length > 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Model2ModelByAssimp(string inputFilename,string outputFilename,string exportFormatId)
        {
            // For example ".GLB" becomes "glb"; ids starting with "gltf" or "glb" are handed to
            // Model2GltfByAssimp, the latter with binary output.
            if (exportFormatId.StartsWith("."))
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }
            if (exportFormatId.StartsWith("gltf"))
            {
                return Model2GltfByAssimp(inputFilename, outputFilename);
            }
            else if (exportFormatId.StartsWith("glb"))
            {
                return Model2GltfByAssimp(inputFilename, outputFilename,true);
            }
            var context = new AssimpContext();
            // The input is read through a stream with a null format hint, and the stream is closed
            // as soon as the scene is imported.
            FileStream stream = File.OpenRead(inputFilename);
            var scene = context.ImportFileFromStream(stream, null);
            stream.Close();
            stream.Dispose();
            if (scene == null) { 
                return false; 
            }
            // The exporter is chosen by matching its file extension to the lowercased id, such as
            // "obj"; an id that no Assimp exporter lists returns false.
            var exportFormat = context.GetSupportedExportFormats().FirstOrDefault(m => m.FileExtension.Equals(exportFormatId.ToLower()));
            if(exportFormat == null) { return false; }
            // The temp file goes in the output's folder with a random name. The output
            // is replaced only after a successful export.
            var tempFilename = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(outputFilename)), Path.GetRandomFileName()), exportFormatId);
            var ok = context.ExportFile(scene, tempFilename, exportFormat.FormatId);

            // A missing or empty temp file returns false even when ExportFile reported success.
            if (!File.Exists(tempFilename)) { return false; }
            if(new FileInfo(tempFilename).Length == 0) { return false; }

            if (ok)
            {
                if (File.Exists(outputFilename))
                {
                    File.Delete(outputFilename);
                }
                File.Move(tempFilename, outputFilename);
            }
            return ok;
        }

        /// <summary>
        /// 把其它格式模型文件转换为标准的Gltf和Glb格式。
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <param name="gltfFilePath"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Model2GltfByAssimp(string modelFilePath, string gltfFilePath,bool binary=false)
        {
            var context = new AssimpContext();
            FileStream stream = File.OpenRead(modelFilePath);
            var scene = context.ImportFileFromStream(stream, null);
            stream.Close();
            stream.Dispose();
            if (scene == null) return false;
            // Assimp always exports binary glTF 2 here; for a text .gltf request that GLB is
            // parsed with NetGltf and rewritten as a .gltf beside it.
            var exportFormat = "glb2";
            var tempFilename = Path.ChangeExtension(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(gltfFilePath)), Path.GetRandomFileName()), exportFormat);
            // The text variant reuses the random temp name with a .gltf extension.
            var newTempFilename = Path.ChangeExtension(tempFilename, "gltf");
            var ok = context.ExportFile(scene, tempFilename, exportFormat+"bv");//Assimp的GLB强制使用了Binary模式，所以这里使用了bv增加压缩
            if(!File.Exists(tempFilename)) { return false; }
            if (new FileInfo(tempFilename).Length == 0) {
                File.Delete(tempFilename);
                return false; }
            if (!ok) { return false; }
            // exportTag names the file that becomes the result: the temp GLB, unless the text glTF
            // was actually written.
            string exportTag= tempFilename;
            if (!binary)
            {
                using (var stream2 = File.OpenRead(tempFilename))
                {
                    var gltf = GlbFile.Parse(stream2).Data.ToGltf();
                    NetGltf.Document.Create().WriteModel(gltf, newTempFilename);
                    if (File.Exists(newTempFilename))
                    {
                        exportTag = newTempFilename;
                    }
                }
            }
            
            // An existing target is deleted first because File.Move throws when the destination
            // already exists.
            if(File.Exists(gltfFilePath)){ File.Delete(gltfFilePath); }
            File.Move(exportTag, gltfFilePath);
            // Whichever temp file was not moved is removed here; the moved one no longer exists
            // under its temp name.
            if (File.Exists(tempFilename))
            {
                File.Delete(tempFilename); 
            }
            if(File.Exists(newTempFilename))
            {
                File.Delete(newTempFilename);
            }
            return true;
        }

        /// <summary>
        /// 把其它格式模型文件转换为3DTiles需要的Gltf格式。
        /// </summary>
        /// <param name="modelFilePath"></param>
        /// <param name="gltfFilePath"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool Model2GltfBy3DTiles(string modelFilePath, string gltfFilePath)
        {
            string output;
            // obj23dtiles runs with fixed EPSG and geometric-error arguments; its console text
            // alone decides success, through ParseOutput.
            output = RunTool(AppDomain.CurrentDomain.BaseDirectory + @"Tools\Arctron.Obj23dTiles", "obj23dtiles.exe", string.Format("--EPSG:4527 --geometricError:0 {0} {1}", QuoteArgument(modelFilePath), QuoteArgument(gltfFilePath)));
            return ParseOutput(output);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool ParseOutput(string output)
        {
            // The tool text is written to the trace listeners before it is checked; both markers
            // must be present, so output that contains the geometric-error line but begins with
            // anything else returns false.
            Trace.Write(output);
            if (output.StartsWith("Exit by obj23dtiles Finished") && output.Contains("Geometric error     :"))
            {
                return true;
            }
            return false;
        }
    }
}
