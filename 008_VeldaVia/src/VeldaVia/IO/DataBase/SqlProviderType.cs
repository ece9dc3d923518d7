namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// 数据访问提供程序
    /// </summary>
    public enum SqlProviderType
    {
        SqlClient,
        OracleClient,
        Sqlite,
        MySqlClient,
        PostgreSqlClient
    }
}
