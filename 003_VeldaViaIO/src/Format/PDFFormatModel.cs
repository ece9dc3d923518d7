/*
 * Models PDF output. Write passes a DxfModel to the PdfWriter held in the inherited Writer and
 * gathers that writer's logs into _writeLogs. On any exception it records an error and returns
 * false instead of throwing. PaperKind defaults to A4 and is only stored by this class.
 */
using VeldaVia.IO.Base;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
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
    /// PDFファイルのモデル
    /// </summary>
    public class PDFFormatModel : FileFormatModel
    {
        #region プロパティ
        /// <summary>
        /// 用紙種別の取得または設定
        /// </summary>
        public PaperKind PaperKind {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _paperKind; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _paperKind = value; }
        }
        private PaperKind _paperKind = PaperKind.A4;
        #endregion

        #region 公開メソッド
        /// <summary>
        /// PDFファイルを書き込む
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <param name="model">DxfModelオブジェクト</param>
        /// <returns>書き込みの成否。成功の場合はtrue、失敗の場合はfalse。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Write(string filePath, DxfModel model)
        {
            // Replaced on each call, so only this write's entries are reported afterwards.
            _writeLogs = new LogCollection();
            bool ret = false;
            // If Writer is not a PdfWriter, the as cast gives null and the call throws; the catch
            // below reports that as a false result.
            try
            {
                //--- ↓↓↓ 実装エリア ↓↓↓ 

                (Writer as PdfWriter).Write(filePath, model);
                _writeLogs.AddRange(Writer.Logs);


                //--- ↑↑↑ 実装エリア ↑↑↑ 
                ret = true;
            }
            catch (Exception ex)
            {
                _writeLogs.AddRange(Writer.Logs);

                // When the exception wraps another one, the inner exception is logged as the cause
                // under the outer message; otherwise the exception itself is logged.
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
