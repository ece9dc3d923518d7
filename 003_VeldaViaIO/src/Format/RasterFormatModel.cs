/*
 * Base model for raster files, read and written as GDAL Datasets. Each public read or write call
 * starts a new log collection, delegates to the inherited Reader or Writer, and turns any
 * exception into an error log entry with a null or false result instead of rethrowing. WriteRaster
 * and MergeRaster also keep the Dataset the writer returns in _writedRaster, which is exposed
 * read-only through WritedRaster for use after a successful write.
 */
using VeldaVia.Coord;
using VeldaVia.IO.Base;
using VeldaVia.IO.IO.Reader;
using VeldaVia.IO.IO.Writer;
using OSGeo.GDAL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// ラスターファイルのモデル
    /// </summary>
    public class RasterFormatModel : FileFormatModel
    {
        #region フィールド変数
        /// <summary>
        /// 書き出したラスター画像
        /// </summary>
        protected Dataset _writedRaster;
        #endregion

        #region プロパティ
        /// <summary>
        /// 書き出したラスター画像
        /// </summary>
        public Dataset WritedRaster {
            // Holds the result of the most recent successful WriteRaster or MergeRaster. A failed
            // call leaves the earlier value in place, and the value is null until some write
            // succeeds.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _writedRaster; } 
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// RasterFormatModelオブジェクトのインスタンスを初期化する
        /// </summary>
        /// <param name="name">名前</param>
        /// <param name="extension">拡張子</param>
        /// <param name="isSingleFile">単一ファイルとして扱う場合はtrue、それ以外はfalse。</param>
        /// <param name="isInputEnabled">入力の対象とする場合はtrue、対象としない場合はfalse。</param>
        /// <param name="isOutputEnabled">出力の対象とする場合はtrue、対象としない場合はfalse。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RasterFormatModel(string name, string extension, bool isSingleFile, bool isInputEnabled = true, bool isOutputEnabled = true)
            :base(name, extension, isSingleFile, isInputEnabled, isOutputEnabled)
        {
            // Marks every instance as a raster model so callers can tell it apart from other
            // FileFormatModels; everything else is set by the base constructor.
            IsRasterFile = true;
        }
        #endregion

        #region 公開メソッド
        #region 読み込み関連
        /// <summary>
        /// ラスター画像を読み込む
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>GDAL.Dataset。読み込みに失敗した場合はnull。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dataset ReadRaster(string filePath)
        {
            // A new collection per call, so only this read's entries are reported.
            _readLogs = new LogCollection();
            Dataset ret = null;
            try
            {
                _readLogs.AddLog("ラスター画像の読み込みを開始 対象=" + filePath, LogLevel.Debug);
                // On success only the start and end entries are logged; Reader.Logs is merged only
                // in the catch below.
                ret = Reader.ReadRaster(filePath);
            }
            catch (Exception ex)
            {
                _readLogs.AddRange(Reader.Logs);

                // When an inner exception exists it is logged as the cause under the outer
                // message, so a wrapping exception does not hide the underlying one.
                if (ex.InnerException != null)
                    _readLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _readLogs.AddLog(ex.Message, ex, LogLevel.Error);

            }
            // Placed after the catch, so the end entry is written on both the success and the
            // failure path.
            _readLogs.AddLog("ラスター画像の読み込みが終了 対象=" + filePath, LogLevel.Debug);
            // Null when Reader.ReadRaster threw; otherwise whatever the reader returned.
            return ret;
        }

        /// <summary>
        /// ラスター画像のリストを読み込む
        /// </summary>
        /// <param name="filePaths">ファイルパス</param>
        /// <returns>読み込んだラスター画像のリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Dataset> ReadRaster(bool isMergeConvert, params string[] filePaths)
        {
            // Reads the paths in order. Unlike the public overload it neither logs nor catches, so
            // an exception from any path propagates and the list built so far is not returned. An
            // empty filePaths gives an empty list.
            List<Dataset> ret = new List<Dataset>();
            foreach (string filePath in filePaths)
            {
                ret.Add(Reader.ReadRaster(filePath));
            }
            return ret;
        }
        #endregion

        #region 書き出し関連
        /// <summary>
        /// ラスター画像を書き込む
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="sourceFilePath">読み込んだ元のファイルパス</param>
        /// <param name="coordTrans">座標系変換情報</param>
        /// <returns>書き込みの成否。成功の場合はtrue、失敗の場合はfalse。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool WriteRaster(string filePath, string sourceFilePath, CoordTrans coordTrans = null)
        {
            // Fresh log collection per call.
            _writeLogs = new LogCollection();
            bool ret = false;

            // Directory.Exists is false for a file path or a missing path, so the start entry is
            // logged in those cases and skipped only when filePath is an existing directory.
            if (!Directory.Exists(filePath))
                _writeLogs.AddLog("ラスター画像の書き出しを開始 対象=" + filePath, LogLevel.Debug);
            try
            {
                // sourceFilePath and a possibly null coordTrans pass straight to the writer.
                // _writedRaster changes only if Write returns without throwing.
                _writedRaster = Writer.Write(filePath, sourceFilePath, coordTrans);
                // Writer logs are copied on both paths, so entries made before a failure are kept.
                _writeLogs.AddRange(Writer.Logs);
                ret = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(Writer.Logs);

                // An inner exception, when present, is logged as the cause under the outer
                // message.
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                ret = false;
            }

            // Checked again after the write: if the writer left a directory at filePath, the start
            // entry is logged but the end entry is skipped.
            if (!Directory.Exists(filePath))
                _writeLogs.AddLog("ラスター画像の書き出しが終了 対象=" + filePath, LogLevel.Debug);

            return ret;
        }
          
        /// <summary>
        /// ラスター画像を書き込む(タイルマージ用)
        /// </summary>
        /// <param name="targetFilePath">ファイルパス</param>
        /// <param name="sourceFilePaths">読み込んだ元のファイルパスのリスト</param>
        /// <param name="coordTrans">座標系変換情報</param>
        /// <returns>書き込みの成否。成功の場合はtrue、失敗の場合はfalse。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MergeRaster(string targetFilePath, List<string> sourceFilePaths, CoordTrans coordTrans = null)
        {
            _writeLogs = new LogCollection();
            bool ret = false;

            // Unlike WriteRaster, the start and end entries are logged unconditionally.
            _writeLogs.AddLog("ラスター画像(タイルマージ用)の書き出しを開始 対象=" + targetFilePath, LogLevel.Debug);
            try
            {
                // All source paths go to Writer.Merge in one call; the list, empty or not, is
                // passed as is.
                _writedRaster = Writer.Merge(targetFilePath, sourceFilePaths, coordTrans);
                _writeLogs.AddRange(Writer.Logs);
                ret = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(Writer.Logs);

                // The inner exception is preferred as the logged cause when one is present.
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                ret = false;
            }

            // Written after the catch, so it appears whether the merge succeeded or failed.
            _writeLogs.AddLog("ラスター画像(タイルマージ用)の書き出しが終了 対象=" + targetFilePath, LogLevel.Debug);

            return ret;
        }
        #endregion
        #endregion
    }
}
