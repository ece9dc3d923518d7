/*
 * Maps a SqlProviderType to the matching data access helper, and to the provider name string that
 * helpers pass to DBClassHelper.OpenConnect. The two GetSqlDataClassHelper overloads choose the
 * same class for each provider. They differ only in whether the key-field and table-name
 * dictionaries are handed on to the helper's constructor. A provider value outside the listed
 * cases yields null from either factory method and an empty string from GetSqlPrividerTypeName.
 */
using VeldaVia.IO.DataBase;
using DatabaseSchema;
using MySqlSchema;
using SqliteProvider;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace VeldaVia.IO.DataBase
{
    /// <summary>
    /// SqlHelper工厂
    /// </summary>
    public class SqlHelperFactory
    {
        /// <summary>
        /// SqlHelper工厂
        /// </summary>
        /// <param name="provider">数据访问提供程序</param>
        /// <param name="constr">数据库访问连接字符串</param>
        /// <param name="modelNameSpace">类的命名空间名</param>
        /// <returns>ISqlClassHelper对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDataClassHelper GetSqlDataClassHelper(SqlProviderType provider, string constr, string modelNameSpace)
        {
            // Stays null unless one of the five cases below matches.
            IDataClassHelper sqlDataClassHelper = null;
            switch (provider)
            {
                case SqlProviderType.SqlClient:
                    sqlDataClassHelper = new SqlClientDataAccess(constr, modelNameSpace);
                    break;
                case SqlProviderType.OracleClient:
                    sqlDataClassHelper = new OracleDataClassHelper(constr, modelNameSpace);
                    break;
                case SqlProviderType.Sqlite:
                    sqlDataClassHelper = new SqliteDataClassHelper(constr, modelNameSpace);
                    break;
                case SqlProviderType.MySqlClient:
                    sqlDataClassHelper = new MySqlMetadataHelper(constr, modelNameSpace);
                    break;
                case SqlProviderType.PostgreSqlClient:
                    sqlDataClassHelper = new PostgreSqlDataClassHelper(constr, modelNameSpace);
                    break;
                // Unlisted providers create no helper, and the method returns null.
                default:
                    break;
            }
            return sqlDataClassHelper;
        }

        /// <summary>
        /// SqlHelper工厂
        /// </summary>
        /// <param name="privider">数据访问提供程序</param>
        /// <param name="constr">数据库访问连接字符串</param>
        /// <param name="modelNameSpace">类的命名空间名</param>
        /// <param name="dataBaseKyFieldTableDic">实体对象主键对应数据库键</param>
        /// <param name="tableToTableNameDic">对应数据库中的表</param>
        /// <returns>ISqlClassHelper对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IDataClassHelper GetSqlDataClassHelper(SqlProviderType privider, string constr, string modelNameSpace, Dictionary<string, string> dataBaseKyFieldTableDic, Dictionary<string, string> tableToTableNameDic)
        {
            // Same mapping as the overload above, with both dictionaries passed on to each
            // helper's constructor.
            IDataClassHelper sqlDataClassHelper = null;
            switch (privider)
            {
                case SqlProviderType.SqlClient:
                    sqlDataClassHelper = new SqlClientDataAccess(constr, modelNameSpace, dataBaseKyFieldTableDic, tableToTableNameDic);
                    break;
                case SqlProviderType.OracleClient:
                    sqlDataClassHelper = new OracleDataClassHelper(constr, modelNameSpace, dataBaseKyFieldTableDic, tableToTableNameDic);
                    break;
                case SqlProviderType.Sqlite:
                    sqlDataClassHelper = new SqliteDataClassHelper(constr, modelNameSpace, dataBaseKyFieldTableDic, tableToTableNameDic);
                    break;
                case SqlProviderType.MySqlClient:
                    sqlDataClassHelper = new MySqlMetadataHelper(constr, modelNameSpace, dataBaseKyFieldTableDic, tableToTableNameDic);
                    break;
                case SqlProviderType.PostgreSqlClient:
                    sqlDataClassHelper = new PostgreSqlDataClassHelper(constr, modelNameSpace, dataBaseKyFieldTableDic, tableToTableNameDic);
                    break;
                // As above, an unlisted provider leaves the result null.
                default:
                    break;
            }
            return sqlDataClassHelper;
        }

        /// <summary>
        /// 根据SqlProviderType关系获取SqlProviderName
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSqlPrividerTypeName(SqlProviderType privider)
        {
            // Left empty when no case matches.
            string providerName = "";
            // These are invariant provider names. SqliteDataClassHelper passes the Sqlite one to
            // DBClassHelper.OpenConnect on every connection it opens.
            switch (privider)
            {
                case SqlProviderType.OracleClient:
                    providerName = "System.Data.OracleClient";
                    break;
                case SqlProviderType.SqlClient:
                    providerName = "System.Data.SqlClient";
                    break;
                case SqlProviderType.Sqlite:
                    providerName = "System.Data.SQLite";
                    break;
                case SqlProviderType.MySqlClient:
                    providerName = "MySql.Data.MySqlClient";
                    break;
                case SqlProviderType.PostgreSqlClient:
                    providerName = "Npgsql";
                    break;
                default:
                    break;
            }
            return providerName;
        }
    }
}
