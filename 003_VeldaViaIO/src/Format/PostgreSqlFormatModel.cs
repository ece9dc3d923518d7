/*
 * Models a PostgreSQL database by forwarding schema settings to its reader and writer.
 * ReaderSchemaName and WriterSchemaName are independent, so data can be read from one schema and
 * written to another. Neither property keeps state of its own: each reads or writes the
 * PostgreSqlReader or PostgreSqlWriter held in Reader or Writer.
 */
using VeldaVia.IO.Base;
using VeldaVia.IO.IO.Reader;
using VeldaVia.IO.IO.Writer;
using NetTopologySuite.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Layouts;
using WW.Cad.Model.Tables;
using WW.Cad.Model.Texts;

namespace VeldaVia.IO.Format
{
    /// <summary>
    /// PostgreSQLのモデル
    /// </summary>
    public class PostgreSqlFormatModel : DatabaseFormatModel
    {
        /// <summary>
        /// スキーマ名の取得/設定（読み込み用）
        /// </summary>
        public string ReaderSchemaName {
            // If Reader is not a PostgreSqlReader, the as cast yields null and this access throws
            // a NullReferenceException.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Reader as PostgreSqlReader).SchemaName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { (Reader as PostgreSqlReader).SchemaName = value; }
        }

        /// <summary>
        /// スキーマ名の取得/設定（書き出し用）
        /// </summary>
        public string WriterSchemaName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (Writer as PostgreSqlWriter).SchemaName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { (Writer as PostgreSqlWriter).SchemaName = value; }
        }

        /// <summary>
        /// スキーマ名の一覧を取得する
        /// </summary>
        /// <param name="connStr">コネクション文字列</param>
        /// <returns>スキーマ名のリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> ReadSchemaNames(string connStr)
        {
            // Takes its own connection string and does not touch ReaderSchemaName.
            return (Reader as PostgreSqlReader).ReadSchemaNames(connStr);
        }
    }
}
