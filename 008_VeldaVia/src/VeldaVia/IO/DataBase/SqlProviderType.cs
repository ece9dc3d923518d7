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
        PostgreSqlClient,

        // Names the VeldaVia.IO readers and writers and ClientCommon use for the same providers.
        SQL = SqlClient,
        SqlServer = SqlClient,
        MySql = MySqlClient,
        PostgreSql = PostgreSqlClient
    }
}
