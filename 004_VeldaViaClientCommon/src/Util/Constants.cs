namespace Util
{
    /// <summary>
    /// Connection-string models of the connect-database dialog: {0} server, {1} user name,
    /// {2} database, {3} password; the dialog appends ";port=" when a port is given.
    /// </summary>
    internal static class Constants
    {
        public const string SQLServer_Conn_String_Model = "Data Source={0};User ID={1};Initial Catalog={2};Password={3}";

        public const string MySql_Conn_String_Model = "Server={0};User Id={1};Database={2};Password={3}";

        public const string PostgreSQL_Conn_String_Model = "Host={0};Username={1};Database={2};Password={3}";
    }
}
