/*
 * Describes a file format by name, extension and capability flags, and exposes separate progress
 * events and log collections for reading and writing, plus a list of success flags for reads.
 */
namespace VeldaVia.IO
{
	public interface IFileFormat
	{
		string Name { get; set; }
		string Extension { get; set; }
		string Display { get; }

		bool IsSingleFile { get; set; }
		
		bool IsRasterFile { get; set; }
		
		bool IsFolder { get; set; }

		bool IsInputEnabled { get; set; }
		
		bool IsOutputEnabled { get; set; }

		event ProgressEventHandler ReadProgress;
		LogCollection ReadLogs { get; }
		System.Collections.Generic.List<bool> ReadSuccesses { get; }

		event ProgressEventHandler WriteProgress;
		LogCollection WriteLogs { get; }
	}

	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	/// The numeric values do not follow severity order, so comparisons such as level &gt;= Warning
	/// do not mean "at least this severe".
	/// </summary>
	public enum LogLevel
	{
		Debug = 0,
		Error = 1,
		Info = 2,
		Warning = 3
	}
}
