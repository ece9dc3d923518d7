using System.Collections.Specialized;
using System.Configuration;

namespace Util.Properties
{
    /// <summary>
    /// The user's stored settings of the connect-database dialog: the last database type, and per
    /// type the servers and user names used before (the newest last) and the saved password.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// The synchronized wrapper serializes reads and saves across threads, and all callers
        /// share this one instance.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastConnectDBType
        {
            get { return (string)this["LastConnectDBType"]; }
            set { this["LastConnectDBType"] = value; }
        }

        /// <summary>
        /// This has no DefaultSettingValue, so it reads as null until something is first saved. A
        /// caller must create the collection before adding to it.
        /// </summary>
        [UserScopedSetting]
        public StringCollection SQLServerIPList
        {
            get { return (StringCollection)this["SQLServerIPList"]; }
            set { this["SQLServerIPList"] = value; }
        }

        [UserScopedSetting]
        public StringCollection SQLServerUserList
        {
            get { return (StringCollection)this["SQLServerUserList"]; }
            set { this["SQLServerUserList"] = value; }
        }

        /// <summary>
        /// Only one password is kept per database type, unlike the server and user lists, which
        /// hold several entries.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LastSQLServerPassword
        {
            get { return (string)this["LastSQLServerPassword"]; }
            set { this["LastSQLServerPassword"] = value; }
        }

        /// <summary>
        /// Same rule as the SQL Server lists: null until first saved, newest entry last.
        /// </summary>
        [UserScopedSetting]
        public StringCollection MySQLIPList
        {
            get { return (StringCollection)this["MySQLIPList"]; }
            set { this["MySQLIPList"] = value; }
        }

        [UserScopedSetting]
        public StringCollection MySQLUserList
        {
            get { return (StringCollection)this["MySQLUserList"]; }
            set { this["MySQLUserList"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastMySQLPassword
        {
            get { return (string)this["LastMySQLPassword"]; }
            set { this["LastMySQLPassword"] = value; }
        }

        /// <summary>
        /// Same rule as the SQL Server lists: null until first saved, newest entry last.
        /// </summary>
        [UserScopedSetting]
        public StringCollection PostgreSQLIPList
        {
            get { return (StringCollection)this["PostgreSQLIPList"]; }
            set { this["PostgreSQLIPList"] = value; }
        }

        [UserScopedSetting]
        public StringCollection PostgreSQLUserList
        {
            get { return (StringCollection)this["PostgreSQLUserList"]; }
            set { this["PostgreSQLUserList"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastPostgreSQLPassword
        {
            get { return (string)this["LastPostgreSQLPassword"]; }
            set { this["LastPostgreSQLPassword"] = value; }
        }
    }
}
