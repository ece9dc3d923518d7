/*
 * Turns one OBJ model into other formats and into derived OBJ files. Convert normalizes the
 * requested format ID and sends it to the glTF writer, the Obj2Ifc program entry point or an
 * Assimp-based helper. Split and SplitAndToTiles parse an OBJ and break it into the parts
 * ObjModel.Split(level) returns, then either write each part as a file or hand all of them to a
 * tiles converter. CenterCoordToZero rewrites vertex positions so the model is centered
 * horizontally and its lowest point sits at zero height. Split, SplitAndToTiles and
 * CenterCoordToZero each start a fresh log collection and report any exception as a logged false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Arctron.Obj2Gltf;
using Arctron.Obj2Gltf.WaveFront;
using Arctron.Obj23dTiles;
using VeldaVia.Coord;
using VeldaVia.IO.Base;

namespace VeldaVia.IO._3D
{
    /// <summary>
    /// OBJConverter
    /// </summary>
    public partial class OBJConverter : FileFormat3D
    {
        /// <summary>
        /// OBJConverter
        /// </summary>
        /// <param name="objFilePath">objFilePath</param>
        public OBJConverter(string objFilePath) : this()
        {
            // filePath is the source for Convert and the log messages; Split, SplitAndToTiles and
            // CenterCoordToZero parse their own inputFilename instead.
            this.filePath = objFilePath;
        }

        /// <summary>
        /// 转换模型
        /// </summary>
        /// <param name="outputFilename">outputFilename</param>
        /// <param name="exportFormatId">exportFormatId</param>
        public override bool Convert(string outputFilename, string exportFormatId)
        {
            // Only an ID with a leading dot is lowercased, so ".GLB" becomes "glb" while "GLB"
            // without a dot reaches the default branch and returns false.
            if (exportFormatId.StartsWith(".")) //.glb .ifc
            {
                exportFormatId = exportFormatId.Substring(1, exportFormatId.Length - 1).ToLower();
            }

            switch (exportFormatId)
            {
                // gltf and glb both go through ToGLTF and differ only in the binary flag.
                case "gltf":
                    return ToGLTF(outputFilename);

                case "glb":
                    return ToGLTF(outputFilename, true);

                case "ifc":
                    return ToIFC(outputFilename);

                // These three IDs are passed on without the dot, and success is whatever the
                // helper returns.
                case "3dt":
                case "i3s":
                case "pgtile":
                    return Common.Model2ModelByAssimp(this.filePath, outputFilename, exportFormatId);
                default: break;
            }
            return false;
        }

        /// <summary>
        /// 切分模型
        /// </summary>
        /// <param name="inputFilename"></param>
        /// <param name="outputFolder"></param>
        /// <param name="exportFormatId"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public bool Split(string inputFilename, string outputFolder, string exportFormatId, int level = 2)
        {
            bool result = false;
            // Replacing the collection on each call means _writeLogs holds only this run's
            // messages.
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog($"Start convert obj file {this.filePath}", LogLevel.Info);
                ObjParser parser = new ObjParser(inputFilename);
                // Each part is named after the input with _LOD and a number counted from 1, e.g.
                // house.obj split into two parts gives house_LOD1 and house_LOD2.
                List<ObjModel> splitMods = parser.GetModel().Split(level);
                for (int i = 0; i < splitMods.Count; i++)
                {
                    ObjModel objModel = splitMods[i];
                    var name = $"{Path.GetFileNameWithoutExtension(inputFilename)}_LOD{i + 1}";
                    if (!Directory.Exists(outputFolder))
                    {
                        Directory.CreateDirectory(outputFolder);
                    }
                    // An ID without a dot is lowercased and prefixed, e.g. "GLB" becomes ".glb";
                    // an ID that already has a dot is kept as given, so ".GLB" matches none of the
                    // branches below and no file is written for it.
                    if (!exportFormatId.StartsWith("."))
                    {
                        exportFormatId = "." + exportFormatId.ToLower();
                    }
                    if (exportFormatId == ".obj")
                    {
                        objModel.Write(Path.Combine(outputFolder, name + exportFormatId));
                    }
                    else if (exportFormatId == ".glb" || exportFormatId == ".gltf")
                    {
                        GltfOptions options = new GltfOptions
                        {
                            Name = name,
                        };
                        if (exportFormatId == ".glb")
                        {
                            options.Binary = true;
                        }
                        // Each part is converted from memory, with the input file's folder passed
                        // alongside it rather than the output folder.
                        Converter converter = new Converter(objModel, Path.GetDirectoryName(inputFilename), options);
                        string convertOutputFilename = Path.Combine(outputFolder, name + exportFormatId);
                        converter.Run();
                        converter.WriteFile(convertOutputFilename);
                    }
                }
                // Success means the output folder holds at least one file afterwards, which also
                // counts files that were there before the call.
                result = Directory.GetFiles(outputFolder).Length > 0;
                _writeLogs.AddLog($"End convert obj file {this.filePath}", LogLevel.Info);
            }
            catch (Exception ex)
            {
                // When an inner exception exists it is logged in place of the outer one.
                if (ex.InnerException != null)
                {
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                }
                else
                {
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 切分模型并转换为瓦片
        /// </summary>
        /// <param name="inputFilename">原始模型obj路径</param>
        /// <param name="outputFolder">输出瓦片文件夹路径</param>
        /// <param name="position">模型位置起始点</param>
        /// <param name="level">切分层级</param>
        /// <returns></returns>
        public bool SplitAndToTiles(string inputFilename, string outputFolder, Coord.Point position, int level = 2)
        {
            bool result = false;
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog($"Start convert obj file {this.filePath}", LogLevel.Info);
                // Tile JSON files are merged, child tile JSON is not written separately, and all
                // output goes to outputFolder.
                TilesOptions _TilesOptions = new TilesOptions
                {
                    MergeTileJsonFiles = true,
                    OutputFolder = outputFolder,
                    WriteChildTileJson = false
                };
                using (ObjParser parser = new ObjParser(inputFilename))
                {
                    // A null position falls back to a fixed point; its X, Y and Z become the
                    // GisPosition used to place the tiles.
                    if (position is null)
                    {
                        position = new Coord.Point(118.220000, 23.554000, 100);
                    }
                    GisPosition _GisPosition = new GisPosition(position.X, position.Y, position.Z);
                    List<ObjModel> splitMods = parser.GetModel().Split(level);
                    var tilesConvert = new TilesConverter(Path.GetDirectoryName(inputFilename), splitMods, _GisPosition, _TilesOptions);
                    // The tiles are written inside the using block, before the parser is disposed.
                    tilesConvert.Run(true);
                }
                // As in Split, any file present in outputFolder counts as success.
                result = Directory.GetFiles(outputFolder).Length > 0;
                _writeLogs.AddLog($"End convert obj file {this.filePath}", LogLevel.Info);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                }
                else
                {
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 中心坐标0
        /// </summary>
        /// <param name="inputFilename">inputFilename</param>
        /// <param name="outputFilename">outputFilename</param>
        public bool CenterCoordToZero(string inputFilename, string outputFilename)
        {
            bool result = false;
            _writeLogs = new LogCollection();
            try
            {
                _writeLogs.AddLog($"Start center coord to zero for obj file {this.filePath}", LogLevel.Info);
                ObjParser objParser = new ObjParser(inputFilename);
                var ObjModel = objParser.GetModel();
                // X and Y are shifted so the box center moves to the origin, but Z is shifted by
                // the box minimum so the lowest point lands on zero. E.g. with center (5, 20) and
                // Z minimum 2, vertex (10, 20, 5) becomes (5, 0, 3).
                BoundingBox _BoundingBox = ObjModel.GetBounding();
                Vec3 center = _BoundingBox.Center;
                for (int i = 0; i < ObjModel.Vertices.Count; i++)
                {
                    Vec3 vec3 = ObjModel.Vertices[i];
                    vec3.X = vec3.X - center.X;
                    vec3.Y = vec3.Y - center.Y;
                    vec3.Z = vec3.Z - _BoundingBox.Z.Min;
                    ObjModel.Vertices[i] = vec3;
                }
                ObjModel.Write(outputFilename);
                // Success requires the output file to exist and not be empty.
                result = File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0;
                _writeLogs.AddLog($"End convert obj file {this.filePath}", LogLevel.Info);
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                }
                else
                {
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                }
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Converts the instance's filePath rather than a parameter, and treats a missing or empty
        /// output file as failure.
        /// </summary>
        private bool ToGLTF(string gltfFilePath, bool binary = false)
        {
            GltfOptions gltfOptions = new GltfOptions
            {
                Binary = binary
            };
            var _Converter = new Converter(this.filePath, gltfOptions);
            _Converter.Run();
            _Converter.WriteFile(gltfFilePath);
            return File.Exists(gltfFilePath) && new FileInfo(gltfFilePath).Length > 0;
        }

        private bool ToIFC(string outputFilename)
        {
            // The IFC conversion runs in-process through the Obj2Ifc program entry point with a
            // command-line style argument array, and its result is judged only by the output file.
            Obj2Ifc.Program.Main(new List<string>() { "--path", "--in", this.filePath, "--out", outputFilename }.ToArray());
            return File.Exists(outputFilename) && new FileInfo(outputFilename).Length > 0;
        }
    }
}
