/*
 * Keeps log entries in a list, adds them through AddLog overloads that build a Log stamped with
 * the current local time, checks whether any message contains a given text, and appends all
 * entries to a file as one tab-separated line each. Nothing is removed after writing, so writing
 * twice appends the same entries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace VeldaVia.IO
{
    /// <summary>
    /// 封装一组日志（Log）的类。
    /// </summary>
    public class LogCollection : List<Log>
    {
        /// <summary>
        /// 添加一个日志。
        /// </summary>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public void AddLog(string message, LogLevel level)
        {
            this.Add(new Log(message, level));
        }

        /// <summary>
        /// 添加一个要素记录。
        /// </summary>
        /// <param name="layerName">图层名称。</param>
        /// <param name="featureID">图层要素ID，如[ID]，不含中括号。</param>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public void AddLog(string layerName, string featureID, string message, LogLevel level)
        {
            this.Add(new Log(layerName, featureID, message, level));
        }

        /// <summary>
        /// 添加一个异常记录。
        /// </summary>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="exception">作为日志的异常信息。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public void AddLog(string message, Exception exception, LogLevel level)
        {
            this.Add(new Log(message, exception, level));
        }

        /// <summary>
        /// 添加一个要素异常记录。
        /// </summary>
        /// <param name="layerName">图层名称。</param>
        /// <param name="featureID">图层要素ID，如[ID]，不含中括号。</param>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="exception">作为日志的异常信息。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public void AddLog(string layerName, string featureID, string message, Exception exception, LogLevel level)
        {
            this.Add(new Log(layerName, featureID, message, exception, level));
        }

        /// <summary>
        /// 查询日志里是否存在某段消息。
        /// </summary>
        /// <param name="message">要查询的消息段。</param>
        /// <returns>存在返回true，否则返回false。</returns>
        public bool SearchLog(string message)
        {
            foreach (var item in this)
            {
                // This is a case-sensitive substring match that stops at the first entry that
                // matches.
                if (item.Message.Contains(message))
                    return true;
            }
            // This is also the result for an empty collection.
            return false;
        }

        /// <summary>
        /// 将日志保存到文件里。
        /// </summary>
        /// <param name="filePath">文件路径。</param>
        public void WriteToFile(string filePath)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in this)
            {
                // The time uses 24-hour clock fields, and the level is written by its enum name
                // followed by a colon.
                string str = item.Time.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + item.Level.ToString() + ":";
                // When an exception is present, the message text is left out and only the
                // exception's own Message is written, at the end of the line. For example, a
                // Warning with layer L1, ID 7 and no exception gives
                // "<time>\tWarning:text\tLayer:L1\tFID:7".
                if (item.Exception == null)
                    str += item.Message;
                // Null, empty or whitespace-only layer names and feature IDs are left out of the
                // line.
                if (!string.IsNullOrWhiteSpace(item.LayerName))
                    str = str + "\tLayer:" + item.LayerName;
                if (!string.IsNullOrWhiteSpace(item.FeatureID))
                    str = str + "\tFID:" + item.FeatureID;
                if (item.Exception != null)
                    str = str + "\tException:" + item.Exception.Message;
                sb.AppendLine(str);
            }
            // FileMode.Append creates the file if it is missing and otherwise keeps the existing
            // content, writing after it.
            using (FileStream fs = new FileStream(filePath, FileMode.Append))
            {
                // Encoding.Default depends on the platform, so anything reading the file must use
                // the same encoding to get non-ASCII text back intact.
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                sw.Write(sb.ToString());
                // Closing the writer flushes the buffered text into the stream before the stream
                // is closed.
                sw.Close();
                fs.Close();
            }
        }
    }
}
