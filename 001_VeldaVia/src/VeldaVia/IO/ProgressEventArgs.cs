/*
 * Carries one progress report for a data format conversion: an overall progress value, an optional
 * file counter and file total, and optional extra text. All four values are set by the constructor
 * and only exposed through getters afterwards.
 */
using System;

namespace VeldaVia.IO
{
    /// <summary>
    /// 数据格式转换时的进度信息类。
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 取得总进度，范围在0-100之间。
        /// </summary>
        public float Progress
        {
            // The value is returned as given to the constructor; nothing here checks that it lies
            // between 0 and 100.
            get { return _progress; }
        }

        /// <summary>
        /// 取得当前文件的计数器。
        /// </summary>
        public int CurrentFileIndex
        {
            get { return _currentFileIndex; }
        }

        /// <summary>
        /// 取得文件的总数。
        /// </summary>
        public int TotalFileCount
        {
            get { return _totalFileCount; }
        }

        /// <summary>
        /// 取得进度信息里额外显示的内容。
        /// </summary>
        public string Content
        {
            get { return _content; }
        } 

        /// <summary>
        /// These fields are written only in the constructor, so a handler cannot change what other
        /// handlers of the same event see.
        /// </summary>
        private float _progress;
        private int _currentFileIndex;
        private int _totalFileCount;
        private string _content;

        /// <summary>
        /// 实例化一个ProgressEventArgs。
        /// </summary>
        /// <param name="progress">总进度。</param>
        /// <param name="currentFileIndex">当前处理文件的计数器。</param>
        /// <param name="totalFileCount">文件的总数。</param>
        /// <param name="content">进度信息里额外显示的内容。</param>
        public ProgressEventArgs(float progress, int currentFileIndex = 0, int totalFileCount = 0, string content = null)
        {
            // The optional parameters default to 0, 0 and null, so new ProgressEventArgs(50f)
            // reports 50 with both file counts at 0 and no content.
            _progress = progress;
            _currentFileIndex = currentFileIndex;
            _totalFileCount = totalFileCount;
            _content = content;
        }

        /// <summary>
        /// 实例化一个ProgressEventArgs。
        /// </summary>
        /// <param name="progress">总进度。</param>
        /// <param name="content">进度信息里额外显示的内容。</param>
        public ProgressEventArgs(float progress, string content)
            : this(progress, 0, 0, content)
        {
        }
    }
}
