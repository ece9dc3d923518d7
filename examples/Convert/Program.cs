using System;
using System.IO;
using VeldaVia.IO;
using VeldaVia.IO.Format;

namespace VeldaVia.Examples.Convert
{
    /// <summary>
    /// Convert.exe input output: reads the input file with the format of its extension and writes it with the
    /// format of the output path's extension (see FileFormatModel.FileFormats).
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Convert.exe <input file> <output file>");
                return 2;
            }
            // The library's writers take full paths, as the program's own dialogs give them.
            args = Array.ConvertAll(args, Path.GetFullPath);
            FileFormatModel input = FileFormatModel.GetFormat(Path.GetExtension(args[0]));
            FileFormatModel output = FileFormatModel.GetFormat(Path.GetExtension(args[1]));
            if (input == null || output == null)
            {
                Console.Error.WriteLine("unknown format: " + (input == null ? args[0] : args[1]));
                return 2;
            }

            FeatureLayerCollection layers = input.Read(args[0]);
            Print(input.ReadLogs);
            if (!layers.HasFeature)
                return 1;
            bool written = output.Write(args[1], layers);
            Print(output.WriteLogs);
            Console.WriteLine("{0} features, {1} -> {2}", layers.FeatureCount, input.Name, output.Name);
            return written ? 0 : 1;
        }

        private static void Print(LogCollection logs)
        {
            foreach (Log log in logs)
                Console.WriteLine("{0}: {1}{2}", log.Level, log.Message, log.Exception == null ? "" : " " + log.Exception.Message);
        }
    }
}
