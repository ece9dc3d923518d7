/*
 * Backs a dialog for connecting to a SQL Server, MySQL or PostgreSQL database. It holds the
 * entered host, user, password, database and schema, builds a connection string from them, and
 * tests or opens connections through a format model looked up by the chosen type's name. Choosing
 * a type, at load or by a type's click command, records that type in user settings, clears the
 * inputs and refills them from that type's saved host and user history and stored password. A
 * successful connect writes the host and user back into that history as the most recent entries.
 * Setters chain into each other: changing the host drops the fetched database and schema lists,
 * changing the user clears the password, and choosing a database fetches PostgreSQL schemas.
 */
using GalaSoft.MvvmLight.Messaging;
using VeldaVia.IO;
using VeldaVia.IO.Format;
using SimpleMvvmToolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Every setter below raises NotifyPropertyChanged with a lambda naming its property, so bound
    /// controls follow each change, including changes made by other setters and the load methods.
    /// </summary>
    public class ConnectDatabaseViewModel : ViewModelBase<ConnectDatabaseViewModel>
    {
        #region Constructor

        /// <summary>
        /// Starts as SQL Server with port and schema inputs hidden. _currDatabaseType stays null,
        /// so LoadedCommand falls back to the last saved type. The messenger registration made here
        /// is undone only by ClosedCommand.
        /// </summary>
        public ConnectDatabaseViewModel()
        {
            _currDatabaseType = null;
            // Written to the field rather than through UserName, so the setter's password reset
            // and notification do not run during construction.
            _userName = "sa";
            _isSQLServerChecked = true;
            _isPortVisibility = Visibility.Collapsed;
            _isSchemaVisibility = Visibility.Collapsed;
            _isSelectDBTypeEnabled = true;
            // Gives ConnStr and the format lookups a type before any click command has run.
            DBType = DatabaseType.SQLServer;
            // Any string message sent with the TestConnection token runs the same checks and test
            // as the test button.
            Messenger.Default.Register<string>(this, MessengerToken.TestConnection, OnTestConnectionMessageReceived);
        }

        /// <summary>
        /// Chains to the default constructor first, so its defaults and messenger registration
        /// apply before the fixed type is stored. By default the type choice is disabled unless the
        /// caller passes true.
        /// </summary>
        public ConnectDatabaseViewModel(DatabaseType currDatabaseType, bool isSelectDBTypeEnabled = false) : this()
        {
            _currDatabaseType = currDatabaseType;
            IsSelectDBTypeEnabled = isSelectDBTypeEnabled;
        }

        #endregion

        #region Field

        /// <summary>
        /// When set, LoadedCommand uses this type instead of the last saved one.
        /// </summary>
        private DatabaseType? _currDatabaseType;

        private string _ip;
        private List<string> _ips;
        private int? _port;
        private string _userName;
        private List<string> _userNames;
        private string _password;
        private string _databaseName;
        private List<string> _databaseNames;
        private string _schemaName;
        private List<string> _schemaNames;
        private bool? _dialogResult;
        private bool _isBusy;
        private bool _isSQLServerChecked;
        private bool _isMySQLChecked;
        private bool _isPostgreSQLChecked;
        private bool _isSavePassword;
        private Visibility _isPortVisibility;
        private Visibility _isSchemaVisibility;
        private bool _isSelectDBTypeEnabled;

        /// <summary>
        /// Set true only after ConnectCommand's test passes and false when it fails.
        /// TestConnectionCommand leaves it unchanged.
        /// </summary>
        public bool IsConnectSuccess;
        /// <summary>
        /// Drives the connection string template, the format model lookup and whether schemas are
        /// fetched. Only the constructor and the three click commands assign it.
        /// </summary>
        public DatabaseType DBType;
        #endregion

        #region Property

        public string IP
        {
            get { return _ip; }
            set
            {
                // Database and schema lists belong to the old host, so they are dropped. A null
                // list makes DatabaseOpenedCommand fetch again the next time the list is opened.
                _ip = value;
                DatabaseNames = null;
                SchemaNames = null;
                NotifyPropertyChanged(_ => _.IP);
            }
        }

        public List<string> IPs
        {
            get { return _ips; }
            set
            {
                _ips = value;
                NotifyPropertyChanged(_ => _.IPs);
            }
        }

        public int? Port
        {
            get { return _port; }
            set
            {
                _port = value;
                NotifyPropertyChanged(_ => _.Port);
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                NotifyPropertyChanged(_ => _.UserName);
                // Because of this reset, any code that restores a saved password must assign
                // UserName first and Password after it.
                Password = string.Empty;//只要用户名改变就清空密码
            }
        }

        public List<string> UserNames
        {
            get { return _userNames; }
            set
            {
                _userNames = value;
                NotifyPropertyChanged(_ => _.UserNames);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged(_ => _.Password);
            }
        }

        public string DatabaseName
        {
            get { return _databaseName; }
            set
            {
                _databaseName = value;

                // Runs before the DatabaseName notification, so each database selection re-queries
                // schemas when the type is PostgreSQL. For other types GetSchemaNames returns at
                // once.
                GetSchemaNames();
                // SchemaNames can be null after a host change, and it keeps its old value when the
                // fetch returns early.
                if (SchemaNames != null)
                    if (SchemaNames.Contains("wpt"))
                        SchemaName = "wpt";//设置默认schema名字

                NotifyPropertyChanged(_ => _.DatabaseName);
            }
        }

        public List<string> DatabaseNames
        {
            get { return _databaseNames; }
            set
            {
                _databaseNames = value;
                NotifyPropertyChanged(_ => _.DatabaseNames);
            }
        }

        public string SchemaName
        {
            get { return _schemaName; }
            set
            {
                _schemaName = value;
                NotifyPropertyChanged(_ => _.SchemaName);
            }
        }

        public List<string> SchemaNames
        {
            get { return _schemaNames; }
            set
            {
                _schemaNames = value;
                NotifyPropertyChanged(_ => _.SchemaNames);
            }
        }

        /// <summary>
        /// Set only to true, and only after a successful connect has saved settings.
        /// </summary>
        public bool? DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                NotifyPropertyChanged(_ => _.DialogResult);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                NotifyPropertyChanged(_ => _.IsBusy);
            }
        }

        /// <summary>
        /// LoadSettings and SaveSettings pick their per-type branch from these flags in the order
        /// SQL Server, MySQL, PostgreSQL, not from DBType.
        /// </summary>
        public bool IsSQLServerChecked
        {
            get { return _isSQLServerChecked; }
            set
            {
                _isSQLServerChecked = value;
                NotifyPropertyChanged(_ => _.IsSQLServerChecked);
            }
        }

        public bool IsMySQLChecked
        {
            get { return _isMySQLChecked; }
            set
            {
                _isMySQLChecked = value;
                NotifyPropertyChanged(_ => _.IsMySQLChecked);
            }
        }

        public bool IsPostgreSQLChecked
        {
            get { return _isPostgreSQLChecked; }
            set
            {
                _isPostgreSQLChecked = value;
                NotifyPropertyChanged(_ => _.IsPostgreSQLChecked);
            }
        }

        public bool IsSavePassword
        {
            get { return _isSavePassword; }
            set
            {
                _isSavePassword = value;
                NotifyPropertyChanged(_ => _.IsSavePassword);
            }
        }

        /// <summary>
        /// Visible for MySQL and PostgreSQL. SQL Server hides it.
        /// </summary>
        public Visibility IsPortVisibility
        {
            get { return _isPortVisibility; }
            set
            {
                _isPortVisibility = value;
                NotifyPropertyChanged(_ => _.IsPortVisibility);
            }
        }

        /// <summary>
        /// Visible only for PostgreSQL, the one type whose schemas are listed and required.
        /// </summary>
        public Visibility IsSchemaVisibility
        {
            get { return _isSchemaVisibility; }
            set
            {
                _isSchemaVisibility = value;
                NotifyPropertyChanged(_ => _.IsSchemaVisibility);
            }
        }

        public bool IsSelectDBTypeEnabled
        {
            get { return _isSelectDBTypeEnabled; }
            set
            {
                _isSelectDBTypeEnabled = value;
                NotifyPropertyChanged(_ => _.IsSelectDBTypeEnabled);
            }
        }

        /// <summary>
        /// Fills the type's template with IP, UserName, DatabaseName and Password in that order.
        /// Any type other than PostgreSQL or MySQL uses the SQL Server template.
        /// </summary>
        public string ConnStr
        {
            get
            {
                string connStr = string.Empty;
                if (DBType == DatabaseType.PostgreSQL)
                    connStr = string.Format(Util.Constants.PostgreSQL_Conn_String_Model, IP, UserName, DatabaseName, Password);
                else if (DBType == DatabaseType.MySQL)
                    connStr = string.Format(Util.Constants.MySql_Conn_String_Model, IP, UserName, DatabaseName, Password);
                else
                    connStr = string.Format(Util.Constants.SQLServer_Conn_String_Model, IP, UserName, DatabaseName, Password);
                // Appended after the template. For example, Port 5432 adds ";port=5432", and a
                // null Port, as SQL Server always has after loading, adds nothing.
                if (Port != null) connStr = connStr + ";port=" + Port.ToString();
                return connStr;
            }
        }

        /// <summary>
        /// Decides the starting type. A type passed to the constructor wins over the last saved
        /// type. With neither, the currently checked type's history is loaded.
        /// </summary>
        public ICommand LoadedCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    string dbType = string.Empty;
                    if (_currDatabaseType != null)
                        dbType = _currDatabaseType.Value.ToString();
                    else if (!string.IsNullOrWhiteSpace(Util.Properties.Settings.Default.LastConnectDBType))
                        dbType = Util.Properties.Settings.Default.LastConnectDBType;

                    if (!string.IsNullOrWhiteSpace(dbType))
                    {
                        // The matching flag is set before the click command runs, because
                        // SaveSettings later chooses its branch from these flags. The click
                        // command then saves the type and loads its history.
                        if (dbType == DatabaseType.SQLServer.ToString())
                        {
                            IsSQLServerChecked = true;
                            SQLServerClickCommand.Execute(null);
                        }
                        else if (dbType == DatabaseType.MySQL.ToString())
                        {
                            IsMySQLChecked = true;
                            MySQLClickCommand.Execute(null);
                        }
                        else if (dbType == DatabaseType.PostgreSQL.ToString())
                        {
                            IsPostgreSQLChecked = true;
                            PostgreSQLClickCommand.Execute(null);
                        }
                    }
                    else
                    {
                        // The constructor checks SQL Server, so on first use this loads the SQL
                        // Server history.
                        LoadSettings();
                    }
                    #endregion
                });
            }
        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    // Ends the registration made in the constructor, so a closed dialog no longer
                    // reacts to test-connection messages.
                    Messenger.Default.Unregister<string>(this, MessengerToken.TestConnection);
                });
            }
        }

        public ICommand SQLServerClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    DBType = DatabaseType.SQLServer;

                    // The chosen type is persisted at once, before any connect, so the next load
                    // reopens on it even if the connection is never made.
                    Util.Properties.Settings.Default.LastConnectDBType = DBType.ToString();
                    Util.Properties.Settings.Default.Save();

                    // Clears every input and then refills them from the SQL Server history.
                    LoadSQLServerSettings();

                    // Fallback only. The load method already sets a default user when the history
                    // is empty.
                    if (string.IsNullOrEmpty(UserName)) UserName = "sa";

                    // Port stays null after the load, so ConnStr adds no port for SQL Server.
                    IsPortVisibility = Visibility.Collapsed;
                    IsSchemaVisibility = Visibility.Collapsed;
                    #endregion
                });
            }
        }

        public ICommand MySQLClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    DBType = DatabaseType.MySQL;

                    Util.Properties.Settings.Default.LastConnectDBType = DBType.ToString();
                    Util.Properties.Settings.Default.Save();

                    // Same flow as SQL Server, using the MySQL history.
                    LoadMySQLSettings();

                    if (string.IsNullOrEmpty(UserName)) UserName = "root";
                    // The load's ClearInput always leaves Port null, so every MySQL click ends
                    // with Port 3306, the usual MySQL default.
                    if (Port == null) Port = 3306;

                    IsPortVisibility = Visibility.Visible;
                    IsSchemaVisibility = Visibility.Collapsed;
                    #endregion
                });
            }
        }

        public ICommand PostgreSQLClickCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    DBType = DatabaseType.PostgreSQL;

                    Util.Properties.Settings.Default.LastConnectDBType = DBType.ToString();
                    Util.Properties.Settings.Default.Save();

                    // Same flow, using the PostgreSQL history.
                    LoadPostgreSQLSettings();

                    if (string.IsNullOrEmpty(UserName)) UserName = "postgres";
                    // As with MySQL, Port is always null here, so every PostgreSQL click ends with
                    // Port 5432, the usual PostgreSQL default.
                    if (Port == null) Port = 5432;

                    IsPortVisibility = Visibility.Visible;
                    IsSchemaVisibility = Visibility.Visible;
                    #endregion
                });
            }
        }

        public ICommand ConnectCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    // Checks run in a fixed order, and only the first missing field is reported as
                    // a warning toast before the command stops.
                    if (string.IsNullOrWhiteSpace(IP))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入IP地址！");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(UserName))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入用户名！");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入密码！");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(DatabaseName))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请选择数据库！");
                        return;
                    }

                    // A schema is required only for PostgreSQL, since only that type shows and
                    // fills the schema list.
                    if (DBType == DatabaseType.PostgreSQL && string.IsNullOrWhiteSpace(SchemaName))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请选择Schema！");
                        return;
                    }

                    IsBusy = true;
                    // The format model is found by the type's name, and its TestConnection reports
                    // the failure text through errMsg.
                    DatabaseFormatModel format = FileFormatModel.GetFormat(DBType.ToString()) as DatabaseFormatModel;
                    string errMsg;
                    if (format.TestConnection(ConnStr, out errMsg))
                    {
                        IsBusy = false;
                        IsConnectSuccess = true;
                        // History and password are written before DialogResult becomes true, so
                        // they are stored by the time anything reacts to the result.
                        SaveSettings();
                        DialogResult = true;
                    }
                    else
                    {
                        IsConnectSuccess = false;
                        IsBusy = false;
                        // On failure the dialog stays open, and the error text from the format
                        // model is shown.
                        RadMessageBoxHelper.Show(AppContext.ConnectDatabaseWindow, errMsg, "连接失败！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    #endregion
                });
            }
        }

        /// <summary>
        /// Uses the same checks as ConnectCommand without the database and schema checks, so
        /// ConnStr may be built with an empty database name. It saves nothing and does not touch
        /// IsConnectSuccess or DialogResult.
        /// </summary>
        public ICommand TestConnectionCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    if (string.IsNullOrWhiteSpace(IP))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入IP地址！");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(UserName))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入用户名！");
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        ToastHelper.ShowWaringToast(AppContext.ConnectDatabaseWindow, "请输入密码！");
                        return;
                    }

                    IsBusy = true;
                    DatabaseFormatModel format = FileFormatModel.GetFormat(DBType.ToString()) as DatabaseFormatModel;
                    string errMsg;
                    if (format.TestConnection(ConnStr, out errMsg))
                    {
                        IsBusy = false;
                        RadMessageBoxHelper.Show(AppContext.ConnectDatabaseWindow, "连接成功！", "测试连接", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        IsBusy = false;
                        RadMessageBoxHelper.Show(AppContext.ConnectDatabaseWindow, errMsg, "连接失败！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    #endregion
                });
            }
        }

        public ICommand KeyDownCommand
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand<System.Windows.Input.KeyEventArgs>((e) =>
                {
                    // Enter takes the full connect path, including validation and saving settings.
                    if (e.Key == System.Windows.Input.Key.Return) ConnectCommand.Execute(null);
                });
            }
        }

        public ICommand DatabaseOpenedCommand
        {
            get
            {
                return new AsyncRelayCommand(() =>
                {
                    #region
                    // Fetches only when there is no list. A list is reused until a host change
                    // sets it to null or ClearInput empties it.
                    if (DatabaseNames == null || DatabaseNames.Count == 0)
                    {
                        // Missing host, user or password ends the fetch with no message, unlike
                        // the connect commands.
                        if (string.IsNullOrWhiteSpace(IP)) return;

                        if (string.IsNullOrWhiteSpace(UserName)) return;

                        if (string.IsNullOrWhiteSpace(Password)) return;

                        DatabaseFormatModel format = FileFormatModel.GetFormat(DBType.ToString()) as DatabaseFormatModel;
                        string errMsg;
                        // Tests the connection first, so a failure shows the error instead of
                        // reading database names.
                        if (format.TestConnection(ConnStr, out errMsg))
                            DatabaseNames = format.ReadDatabaseNames(ConnStr);
                        else
                            RadMessageBoxHelper.Show(AppContext.ConnectDatabaseWindow, errMsg, "连接失败！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    #endregion
                });
            }
        }

        public ICommand SchemaOpenedCommand
        {
            get
            {
                return new AsyncRelayCommand(() => { });
            }
        }

        #endregion

        #region Method
        
        /// <summary>
        /// Reads schema names only for PostgreSQL and only when host, user, password and database
        /// are all present. Otherwise it returns and leaves SchemaNames unchanged.
        /// </summary>
        public void GetSchemaNames()
        {
            if (DBType != DatabaseType.PostgreSQL) return;
            if (string.IsNullOrWhiteSpace(IP)) return;
            if (string.IsNullOrWhiteSpace(UserName)) return;
            if (string.IsNullOrWhiteSpace(Password)) return;
            if (string.IsNullOrWhiteSpace(DatabaseName)) return;

            PostgreSqlFormatModel format = FileFormatModel.GetFormat(DBType.ToString()) as PostgreSqlFormatModel;
            string errMsg;
            if (format.TestConnection(ConnStr, out errMsg))
                SchemaNames = format.ReadSchemaNames(ConnStr);
            else
                RadMessageBoxHelper.Show(AppContext.ConnectDatabaseWindow, errMsg, "连接失败！", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        #region

        private void LoadSQLServerSettings()
        {
            #region
            // ClearInput leaves IPs and UserNames as empty lists, so the Count checks below still
            // work when the saved lists are null.
            ClearInput();

            if (Util.Properties.Settings.Default.SQLServerIPList != null)
                IPs = new List<string>(Util.Properties.Settings.Default.SQLServerIPList.Cast<string>().Reverse());
            if (Util.Properties.Settings.Default.SQLServerUserList != null)
                UserNames = new List<string>(Util.Properties.Settings.Default.SQLServerUserList.Cast<string>().Reverse());

            if (IPs.Count > 0) IP = IPs[0];
            if (UserNames.Count > 0)
            {
                UserName = UserNames[0];
                // The stored password is restored only when there is user history. It is set after
                // UserName because the UserName setter clears Password.
                if (!string.IsNullOrWhiteSpace(Util.Properties.Settings.Default.LastSQLServerPassword))
                {
                    Password = Util.Properties.Settings.Default.LastSQLServerPassword;
                    IsSavePassword = true;
                }
            }
            else
            {
                UserName = "sa";
            }
            #endregion
        }

        private void LoadMySQLSettings()
        {
            #region
            // Same steps as LoadSQLServerSettings, with the MySQL settings entries and "root" as
            // the default user.
            ClearInput();

            if (Util.Properties.Settings.Default.MySQLIPList != null)
                IPs = new List<string>(Util.Properties.Settings.Default.MySQLIPList.Cast<string>().Reverse());
            if (Util.Properties.Settings.Default.MySQLUserList != null)
                UserNames = new List<string>(Util.Properties.Settings.Default.MySQLUserList.Cast<string>().Reverse());

            if (IPs.Count > 0) IP = IPs[0];
            if (UserNames.Count > 0)
            {
                UserName = UserNames[0];
                if (!string.IsNullOrWhiteSpace(Util.Properties.Settings.Default.LastMySQLPassword))
                {
                    Password = Util.Properties.Settings.Default.LastMySQLPassword;
                    IsSavePassword = true;
                }
            }
            else
            {
                UserName = "root";
            }
            #endregion
        }

        private void LoadPostgreSQLSettings()
        {
            #region
            // Same steps as LoadSQLServerSettings, with the PostgreSQL settings entries and
            // "postgres" as the default user.
            ClearInput();

            if (Util.Properties.Settings.Default.PostgreSQLIPList != null)
                IPs = new List<string>(Util.Properties.Settings.Default.PostgreSQLIPList.Cast<string>().Reverse());
            if (Util.Properties.Settings.Default.PostgreSQLUserList != null)
                UserNames = new List<string>(Util.Properties.Settings.Default.PostgreSQLUserList.Cast<string>().Reverse());

            if (IPs.Count > 0) IP = IPs[0];
            if (UserNames.Count > 0)
            {
                UserName = UserNames[0];
                if (!string.IsNullOrWhiteSpace(Util.Properties.Settings.Default.LastPostgreSQLPassword))
                {
                    Password = Util.Properties.Settings.Default.LastPostgreSQLPassword;
                    IsSavePassword = true;
                }
            }
            else
            {
                UserName = "postgres";
            }
            #endregion
        }

        private void LoadSettings()
        {
            // The first checked flag wins. If none is checked, nothing loads.
            if (IsSQLServerChecked) LoadSQLServerSettings();
            else if (IsMySQLChecked) LoadMySQLSettings();
            else if (IsPostgreSQLChecked) LoadPostgreSQLSettings();
        }

        private void ClearInput()
        {
            // Setting IP to empty makes both lists null for a moment. The assignments below then
            // replace them with empty lists.
            IP = string.Empty;
            IPs = new List<string>();
            UserName = string.Empty;
            UserNames = new List<string>();
            Port = null;
            Password = string.Empty;
            DatabaseNames = new List<string>();
            SchemaNames = new List<string>();
            // Reset so the stored-password flag is true only when a load method has restored a
            // password.
            IsSavePassword = false;
        }

        private void SaveSettings()
        {
            if (IsSQLServerChecked)
            {
                if (Util.Properties.Settings.Default.SQLServerIPList == null)
                    Util.Properties.Settings.Default.SQLServerIPList = new System.Collections.Specialized.StringCollection();
                // Removing and re-adding moves an existing entry to the end, which the load
                // methods treat as most recent. For example, [a, b] with IP a becomes [b, a].
                if (Util.Properties.Settings.Default.SQLServerIPList.Contains(IP))
                    Util.Properties.Settings.Default.SQLServerIPList.Remove(IP);
                Util.Properties.Settings.Default.SQLServerIPList.Add(IP);

                if (Util.Properties.Settings.Default.SQLServerUserList == null)
                    Util.Properties.Settings.Default.SQLServerUserList = new System.Collections.Specialized.StringCollection();
                if (Util.Properties.Settings.Default.SQLServerUserList.Contains(UserName))
                    Util.Properties.Settings.Default.SQLServerUserList.Remove(UserName);
                Util.Properties.Settings.Default.SQLServerUserList.Add(UserName);

                // The password is kept only when IsSavePassword is on. Otherwise the stored one is
                // erased, so the next load leaves Password empty.
                if (IsSavePassword) Util.Properties.Settings.Default.LastSQLServerPassword = Password;
                else Util.Properties.Settings.Default.LastSQLServerPassword = string.Empty;

                // Lists and password are written together in a single Save for this type.
                Util.Properties.Settings.Default.Save();
            }
            else if (IsMySQLChecked)
            {
                if (Util.Properties.Settings.Default.MySQLIPList == null)
                    Util.Properties.Settings.Default.MySQLIPList = new System.Collections.Specialized.StringCollection();
                if (Util.Properties.Settings.Default.MySQLIPList.Contains(IP))
                    Util.Properties.Settings.Default.MySQLIPList.Remove(IP);
                Util.Properties.Settings.Default.MySQLIPList.Add(IP);

                if (Util.Properties.Settings.Default.MySQLUserList == null)
                    Util.Properties.Settings.Default.MySQLUserList = new System.Collections.Specialized.StringCollection();
                if (Util.Properties.Settings.Default.MySQLUserList.Contains(UserName))
                    Util.Properties.Settings.Default.MySQLUserList.Remove(UserName);
                Util.Properties.Settings.Default.MySQLUserList.Add(UserName);

                if (IsSavePassword) Util.Properties.Settings.Default.LastMySQLPassword = Password;
                else Util.Properties.Settings.Default.LastMySQLPassword = string.Empty;

                Util.Properties.Settings.Default.Save();
            }
            else if (IsPostgreSQLChecked)
            {
                if (Util.Properties.Settings.Default.PostgreSQLIPList == null)
                    Util.Properties.Settings.Default.PostgreSQLIPList = new System.Collections.Specialized.StringCollection();
                if (Util.Properties.Settings.Default.PostgreSQLIPList.Contains(IP))
                    Util.Properties.Settings.Default.PostgreSQLIPList.Remove(IP);
                Util.Properties.Settings.Default.PostgreSQLIPList.Add(IP);

                if (Util.Properties.Settings.Default.PostgreSQLUserList == null)
                    Util.Properties.Settings.Default.PostgreSQLUserList = new System.Collections.Specialized.StringCollection();
                if (Util.Properties.Settings.Default.PostgreSQLUserList.Contains(UserName))
                    Util.Properties.Settings.Default.PostgreSQLUserList.Remove(UserName);
                Util.Properties.Settings.Default.PostgreSQLUserList.Add(UserName);

                if (IsSavePassword) Util.Properties.Settings.Default.LastPostgreSQLPassword = Password;
                else Util.Properties.Settings.Default.LastPostgreSQLPassword = string.Empty;

                Util.Properties.Settings.Default.Save();
            }
        }

        #endregion

        #endregion

        #region Messenger Handlers

        private void OnTestConnectionMessageReceived(string param)
        {
            // Runs the test through a new command instance, so the message gets the same
            // validation and result boxes as the test button.
            TestConnectionCommand.Execute(null);
        }

        #endregion
    }
}
