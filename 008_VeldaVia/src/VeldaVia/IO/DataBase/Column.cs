using System.Runtime.Serialization;

namespace VeldaVia.IO.DataBase
{
	/// <summary>
	/// 字段信息
	/// </summary>
    [DataContract]
    public class Column
    {
        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Label { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        [DataMember]
        public string ColumnName { get; set; }
        /// <summary>
        /// 类型名称
        /// </summary>
        [DataMember]
        public string TypeName { get; set; }
        /// <summary>
        /// 是否主键
        /// </summary>
        [DataMember]
        public bool IsPrimaryKey { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        [DataMember]
        public byte Scale { get; set; }
        /// <summary>
        /// 是否空
        /// </summary>
        [DataMember]
        public bool IsNull { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// 表名称
        /// </summary>
        [DataMember]
        public string TableName { get; set; }
        /// <summary>
        /// 精度
        /// </summary>
        [DataMember]
        public int Precision { get; set; }
    }
}
