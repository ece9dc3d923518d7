using System.Runtime.Serialization;

namespace VeldaVia.IO
{
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// SQLServer数据库
        /// </summary>
        [EnumMember()]
        SQLServer,

        /// <summary>
        /// PostgreSQL数据库
        /// </summary>
        [EnumMember()]
        PostgreSQL,

        /// <summary>
        /// MySQL数据库
        /// </summary>
        [EnumMember()]
        MySQL,

        /// <summary>
        /// Oracle数据库
        /// </summary>
        [EnumMember()]
        Oracle
    }
}
