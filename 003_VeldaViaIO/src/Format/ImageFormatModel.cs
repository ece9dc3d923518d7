/*
 * Models a write-only image file for one System.Drawing ImageFormat, chosen at construction. The
 * constructor maps that format to a display name and extension and creates an ImageWriter for it.
 * Write hands a DxfModel to that writer and collects the writer's logs into _writeLogs; any
 * exception becomes an error entry and a false result instead of being rethrown. Format and
 * PaperKind are plain settable fields, and PaperKind is not read anywhere in this class.
 */
using VeldaVia.IO.Base;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.CompilerServices;
using WW.Cad.Drawing;
using WW.Cad.Drawing.GDI;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Layouts;
using WW.Cad.Model.Objects;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Texts;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// イメージファイルのモデル
    /// </summary>
    public class ImageFormatModel : FileFormatModel
    {
        #region プロパティ
        /// <summary>
        /// 画像フォーマットの取得または設定
        /// </summary>
        public ImageFormat Format
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _format; }
            // Setting Format after construction does not change Name, Extension or the
            // ImageWriter, because all three are fixed in the constructor.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _format = value; }
        }
        /// <summary>
        /// Defaults to Jpeg, but the constructor overwrites it with its argument before anything
        /// reads it.
        /// </summary>
        private ImageFormat _format = ImageFormat.Jpeg;

        /// <summary>
        /// 用紙種別の取得または設定
        /// </summary>
        public PaperKind PaperKind 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _paperKind; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _paperKind = value; }
        }
        private PaperKind _paperKind = PaperKind.A4;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// ImageFormatModelオブジェクトのインスタンスを初期化する
        /// </summary>
        /// <param name="format">画像フォーマット</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageFormatModel(ImageFormat format)
        {

            // These flags are the same for every supported format: one file per output, output
            // allowed, input not allowed.
            _format = format;
            IsSingleFile = true;
            IsInputEnabled = false;
            IsOutputEnabled = true;

            //--- ↓↓↓ 実装エリア ↓↓↓ 
            if (_format == ImageFormat.Bmp) //bmpの場合
            {
                // Each branch pairs a display name with an extension; for example, ImageFormat.Png
                // gives "PNG File" and "png".
                Name = "Bitmap File";
                Extension = "bmp";
            }
            else if (_format == ImageFormat.Gif) // gifの場合
            {
                Name = "GIF File";
                Extension = "gif";
            }
            else if (_format == ImageFormat.Tiff) //tifの場合
            {
                Name = "TIFF File";
                Extension = "tif";
            }
            else if (_format == ImageFormat.Png) //pngの場合
            {
                Name = "PNG File";
                Extension = "png";
            }
            else if (_format == ImageFormat.Jpeg) //jpegの場合
            {
                Name = "JPEG File";
                Extension = "jpg";
            }
            else
            {
                //その他フォーマットの場合ここに挿入
                throw new NotSupportedException("指定したイメージフォーマットには未対応です。対象=" + _format);
            }

            // The writer is created last, only after a supported format was matched. Write depends
            // on Writer being this ImageWriter.
            Writer = new ImageWriter(_format);

        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// イメージファイルを書き込む
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="model">DxfModelオブジェクト</param>
        /// <returns>書き込みの成否。成功の場合はtrue、失敗の場合はfalse。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Write(string filePath, DxfModel model)
        {
            // A new collection is made on each call, so logs from an earlier write do not carry
            // over.
            _writeLogs = new LogCollection();
            bool ret = false;
            // If Writer is not an ImageWriter, the as cast yields null and the call throws; the
            // catch turns that into a false result.
            try
            {
                //--- ↓↓↓ 実装エリア ↓↓↓ 
                (Writer as ImageWriter).Write(filePath, model);
                // The writer's logs are copied on success here and again in the catch on failure,
                // so entries written before an exception are kept.
                _writeLogs.AddRange(Writer.Logs);



                //--- ↑↑↑ 実装エリア ↑↑↑ 
                ret = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(Writer.Logs);

                // The outer message is always logged, but when the exception wraps another one the
                // inner exception is attached as the cause, so the underlying error stays visible.
                if (ex.InnerException != null)
                    _writeLogs.AddLog(ex.Message, ex.InnerException, LogLevel.Error);
                else
                    _writeLogs.AddLog(ex.Message, ex, LogLevel.Error);
                ret = false;
            }

            return ret;
        }
        #endregion
    }
}
