namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 数据库格式：SQL Server
    /// </summary>
    public class SqlServerFormatModel : DatabaseFormatModel
    {
        /// <summary>
        /// Pairs the SQL Server reader with its writer under one format.
        /// </summary>
        public SqlServerFormatModel() : base("SQLServer", "SQLServer", true)
        {
            Reader = new SqlServerReader();
            Writer = new SqlServerWriter();
        }
    }
}
