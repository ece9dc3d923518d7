namespace VeldaVia.IO.Format
{
    /// <summary>
    /// 数据库格式：MySQL
    /// </summary>
    public class MySqlFormatModel : DatabaseFormatModel
    {
        /// <summary>
        /// Pairs the MySQL reader with its writer under one format.
        /// </summary>
        public MySqlFormatModel() : base("MySQL", "MySQL", true)
        {
            Reader = new MySqlReader();
            Writer = new MySqlWriter();
        }
    }
}
