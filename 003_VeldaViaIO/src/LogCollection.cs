/*
 * Keeps log entries in memory as a list and appends them on request to a text file, one
 * tab-separated line per entry. The AddLog overloads wrap their arguments in Log objects.
 * WriteToFile formats every entry but does not clear the list, so entries stay searchable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace VeldaVia.IO
{
    /// <summary>
    /// The members are in alphabetical order, so their numeric values (Debug 0 to Warning 3) do not
    /// rank severity; only the name is written out.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Error,
        Info,
        Warning
    }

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

        /// <summary>
        /// This is a case-sensitive ordinal substring match that stops at the first hit; an empty
        /// list yields false.
        /// </summary>
        public bool SearchLog(string message)
        {
            foreach (var item in this)
            {
                if (item.Message.Contains(message))
                {
                    return true;
                }
            }
            return false;
        }

        public void WriteToFile(string filePath)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this)
            {
                // The fixed columns are time in the "u" pattern, level name and message. Optional
                // fields follow only when non-blank, so a FeatureID without a LayerName lands in
                // the fourth column.
                var line = item.Time.ToString("u") + "\t" + item.Level.ToString() + "\t" + item.Message;
                if (!string.IsNullOrWhiteSpace(item.LayerName))
                {
                    line += "\t" + item.LayerName;
                }
                if (!string.IsNullOrWhiteSpace(item.FeatureID))
                {
                    line += "\t" + item.FeatureID;
                }
                if (item.Exception != null)
                {
                    line += "\t" + item.Exception.Message;
                }
                sb.AppendLine(line);
            }
            // Append mode creates a missing file and keeps earlier contents, so calling again
            // rewrites entries that were already saved.
            using (FileStream outStream = new FileStream(filePath, FileMode.Append))
            {
                StreamWriter reportLog = new StreamWriter(outStream, System.Text.Encoding.Default);
                reportLog.Write(sb.ToString());
                reportLog.Close();
                outStream.Close();
            }
            
        }
    }
}
