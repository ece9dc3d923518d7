using System;

namespace VeldaVia.IO
{
    /// <summary>
    /// 表示一条日志。
    /// </summary>
    public class Log
    {
        /// <summary>
        /// 图层名称，目前一个日志只有两个NameIndex信息：要素图层的名称、图层要素的索引。
        /// </summary>
        public string LayerName { get; set; }

        /// <summary>
        /// 图层要素ID，如[ID]，不含中括号，目前一个日志只有两个NameIndex信息：要素图层的名称、图层要素的索引。
        /// </summary>
        public string FeatureID { get; set; }

        /// <summary>
        /// 日志消息，是一段对用户展示的文本内容。
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// 日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。
        /// </summary>
        public LogLevel Level { get; set; }

        /// <summary>
        /// 日志生成的时间。
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 日志可包含的异常信息，留给开发人员调试程序使用。
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// 取得Log对象。
        /// </summary>
        public Log()
        {
        }

        /// <summary>
        /// 在日志中添加消息，并可指定日志的级别。
        /// </summary>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public Log(string message, LogLevel level)
        {
            // Time is stamped with local time when the entry is made; the parameterless
            // constructor leaves Time at its default and every other property null.
            Message = message;
            Level = level;
            Time = DateTime.Now;
        }

        /// <summary>
        /// 在日志中添加要素记录。
        /// </summary>
        /// <param name="layerName">图层名称。</param>
        /// <param name="featureID">图层要素ID，如[ID]，不含中括号。</param>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public Log(string layerName, string featureID, string message, LogLevel level)
        {
            // LayerName and FeatureID stay null in the constructors without them; WriteToFile
            // skips null or whitespace values.
            LayerName = layerName;
            FeatureID = featureID;
            Message = message;
            Level = level;
            Time = DateTime.Now;
        }

        /// <summary>
        /// 在日志中添加异常记录。
        /// </summary>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="exception">作为日志的异常信息。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
        public Log(string message, Exception exception, LogLevel level)
        {
            // Exception is kept as given; WriteToFile later writes only its Message, not the stack
            // trace.
            Message = message;
            Exception = exception;
            Level = level;
            Time = DateTime.Now;
        }

        /// <summary>
        /// 在日志中添加要素异常记录。
        /// </summary>
        /// <param name="layerName">图层名称。</param>
        /// <param name="featureID">图层要素ID，如[ID]，不含中括号。</param>
        /// <param name="message">日志消息，是一段对用户展示的文本内容。</param>
        /// <param name="exception">作为日志的异常信息。</param>
        /// <param name="level">日志的级别，级别可分为Fatal、Critical、Error、Warning、Information、Debug、Detailed、Verbose和Unknown。</param>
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
}
