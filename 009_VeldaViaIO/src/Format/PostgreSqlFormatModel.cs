/*
 * Database format model whose reader and writer each hold their own schema name, exposed as
 * separate properties so reads and writes can target different schemas. The second constructor
 * sets both from one argument. The schema properties and ReadSchemaNames cast Reader or Writer
 * back to the PostgreSQL types assigned in the constructors, so they rely on those objects still
 * being of those types.
 */
using VeldaVia.Coord;
using System.Collections.Generic;
using System.Data.Common;
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.IO;
using NetTopologySuite.Geometries;
using WW.Cad.Model.Entities;
using WW.Cad.Model;

namespace VeldaVia.IO.Format
{
    public class PostgreSqlFormatModel : DatabaseFormatModel
    {
        public PostgreSqlFormatModel() : base("PostgreSQL", "PostgreSQL", true)
        {
            Reader = new PostgreSqlReader();
            Writer = new PostgreSqlWriter();
        }

        /// <summary>
        /// Hands the same schema name to both reader and writer; either can be changed afterwards
        /// on its own.
        /// </summary>
        public PostgreSqlFormatModel(string schemaName) : base("PostgreSQL", "PostgreSQL", true)
        {
            Reader = new PostgreSqlReader(schemaName);
            Writer = new PostgreSqlWriter(schemaName);
        }

        public string ReaderSchemaName
        {
            get
            {
                return (this.Reader as PostgreSqlReader).SchemaName;
            }

            set
            {
                (this.Reader as PostgreSqlReader).SchemaName = value;
            }
        }

        public string WriterSchemaName
        {
            get
            {
                return (this.Writer as PostgreSqlWriter).SchemaName;
            }

            set
            {
                (this.Writer as PostgreSqlWriter).SchemaName = value;
            }
        }

        /// <summary>
        /// Lists schemas through the reader, using the connection string passed here.
        /// </summary>
        public List<string> ReadSchemaNames(string connStr)
        {
            return (this.Reader as PostgreSqlReader).ReadSchemaNames(connStr);
        }
    }
}
