/*
 * Plain data holder for one layer's index record: where its data lives (server, database, table,
 * workspace), its owner email, geometry type, field info, MVT path and date, creation, update and
 * delete markers, and course grouping fields.
 */
using System;

namespace VeldaVia.Client.Common
{
    public class LayerIndex
    {
        // Properties
        public string DBName { get; set; }

        public string Email { get; set; }

        public string FieldInfo { get; set; }

        public string GeometryType { get; set; }

        /// <summary>
        /// Nullable, so a record may carry no delete value at all.
        /// </summary>
        public byte? IsDelete { get; set; }

        public string LayerAliasName { get; set; }

        public string LayerName { get; set; }

        public DateTime? MVTDate { get; set; }

        public string MVTPath { get; set; }

        public string ServerIP { get; set; }

        public string TableName { get; set; }

        public string Workspace { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? UpdateDate { get; set; }

        public string ID { get; set; }

        /// <summary>
        /// Course data only: "详细" (listed on its own) or "概要" (grouped under CourseName).
        /// </summary>
        public string CourseType { get; set; }

        public string CourseName { get; set; }
    }
}
