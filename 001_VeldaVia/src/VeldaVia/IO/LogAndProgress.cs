using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
namespace VeldaVia.IO
{
	public class Log
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _layerName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _featureID;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _message;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private LogLevel _level;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime _time;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Exception _exception;

		public string LayerName
		{
			get
			{
				return _layerName;
			}
			set
			{
				_layerName = value;
			}
		}

		public string FeatureID
		{
			get
			{
				return _featureID;
			}
			set
			{
				_featureID = value;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				_message = value;
			}
		}

		public LogLevel Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

		public DateTime Time
		{
			get
			{
				return _time;
			}
			set
			{
				_time = value;
			}
		}

		public Exception Exception
		{
			get
			{
				return _exception;
			}
			set
			{
				_exception = value;
			}
		}

		public Log()
		{
		}

		public Log(string message, LogLevel level)
		{
			Message = message;
			Level = level;
			// Time is the local clock when the entry is created, not when it is written to the
			// file.
			Time = DateTime.Now;
		}

		public Log(string layerName, string featureID, string message, LogLevel level)
		{
			LayerName = layerName;
			FeatureID = featureID;
			Message = message;
			Level = level;
			Time = DateTime.Now;
		}

		public Log(string message, Exception exception, LogLevel level)
		{
			Message = message;
			Exception = exception;
			Level = level;
			Time = DateTime.Now;
		}

		public Log(string layerName, string featureID, string message, Exception exception, LogLevel level)
		{
			LayerName = layerName;
			FeatureID = featureID;
			Message = message;
			Exception = exception;
			Level = level;
			Time = DateTime.Now;
		}
	}
	/// <summary>
	/// Holds log entries in the order they were added. WriteToFile writes them in that same order.
	/// </summary>
	public class LogCollection : List<Log>
	{
		public void AddLog(string message, LogLevel level)
		{
			Add(new Log(message, level));
		}

		public void AddLog(string layerName, string featureID, string message, LogLevel level)
		{
			Add(new Log(layerName, featureID, message, level));
		}

		public void AddLog(string message, Exception exception, LogLevel level)
		{
			Add(new Log(message, exception, level));
		}

		public void AddLog(string layerName, string featureID, string message, Exception exception, LogLevel level)
		{
			Add(new Log(layerName, featureID, message, exception, level));
		}

		public bool SearchLog(string message)
		{
			foreach (Log item in this)
			{
				// The match is a case-sensitive substring test. The search stops at the first
				// entry that matches.
				if (item.Message.Contains(message))
				{
					return true;
				}
			}
			return false;
		}

		public void WriteToFile(string filePath)
		{
			System.Text.StringBuilder StringBuilder = new System.Text.StringBuilder();
			foreach (Log item in this)
			{
				string line = item.Time.ToString(Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(0)) + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(52) + item.Level.ToString() + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(58);
				// The message text is written only when there is no exception. Otherwise the
				// exception's message goes at the end of the line in its place.
				if (item.Exception == null)
				{
					line += item.Message;
				}
				// Layer and feature parts are added only when they hold visible text. Null, empty
				// or whitespace-only values leave no trace in the line.
				if (!string.IsNullOrWhiteSpace(item.LayerName))
				{
					line = line + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(64) + item.LayerName;
				}
				if (!string.IsNullOrWhiteSpace(item.FeatureID))
				{
					line = line + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(76) + item.FeatureID;
				}
				if (item.Exception != null)
				{
					line = line + Fh7uyS2Qsu4s6UwdLh.w2xPw6SeFOVOdvdtCD.psaWU6K38(92) + item.Exception.Message;
				}
				StringBuilder.AppendLine(line);
			}
			// FileMode.Append creates the file when it is missing and keeps any existing content.
			// The whole batch goes out in one write.
			using (FileStream fs = new FileStream(filePath, FileMode.Append))
			{
				// Encoding.Default is the machine's ANSI code page, so how non-ASCII names come
				// out depends on system settings.
				StreamWriter StreamWriter = new StreamWriter(fs, System.Text.Encoding.Default);
				StreamWriter.Write(StringBuilder.ToString());
				StreamWriter.Close();
				fs.Close();
			}
		}
	}
	/// <summary>
	/// Immutable progress data. The zero counts and null content defaults mean no file details were
	/// given.
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		private float _progress;

		private int _currentFileIndex;

		private int _totalFileCount;

		private string _content;

		public float Progress
		{
			get
			{
				return _progress;
			}
		}

		public int CurrentFileIndex
		{
			get
			{
				return _currentFileIndex;
			}
		}

		public int TotalFileCount
		{
			get
			{
				return _totalFileCount;
			}
		}

		public string Content
		{
			get
			{
				return _content;
			}
		}

		public ProgressEventArgs(float progress, int currentFileIndex = 0, int totalFileCount = 0, string content = null)
		{
			_progress = progress;
			_currentFileIndex = currentFileIndex;
			_totalFileCount = totalFileCount;
			_content = content;
		}

		public ProgressEventArgs(float progress, string content)
			: this(progress, 0, 0, content)
		{
		}
	}
}
