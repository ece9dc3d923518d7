/*
 * Holds one user's account data for binding in the client. The identity and registration values
 * raise PropertyChanged when they are set. The payment, expiry, login date, version, machine code
 * and IP values are plain stored values grouped by name prefix. Each instance starts with every
 * field at its default, since the constructor sets nothing. The static Default property bridges to
 * the application settings: reading it builds a fresh model from the saved email and password, and
 * assigning it writes those two values back. The PropertyChanged event keeps its handler list in a
 * single field that is updated without locks, and Notify reads that field once before raising the
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VeldaVia.Client.Common
{
    /// <summary>
    /// Implements INotifyPropertyChanged, so a WPF binding to ID, UserName, Company, Email,
    /// Password, Password2, ValideCode or ConvertCoin refreshes when its setter runs; the remaining
    /// properties give no such signal.
    /// </summary>
    public class UserModel : System.ComponentModel.INotifyPropertyChanged
    {
        #region 属性域

        /// <summary>
        /// Backing fields for the notifying properties; in this class each is written only by its
        /// setter, which then calls Notify.
        /// </summary>
        private int _id;
        private string _userName;
        private string _company;
        private string _email;
        private string _password;
        private string _password2;
        private string _valideCode;
        private int _ConvertCoin; // 兑换码额外奖励的虚拟币数量

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化类型 <see cref="UserModel"/> 类的新实例
        /// </summary>
        public UserModel()
        {
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// DebuggerBrowsable Never hides this field and the following backing fields from debugger
        /// variable windows, so the public properties are what the debugger shows. A null in any of
        /// the nullable fields means the value was never assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _isPay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _isPermanent;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _expireDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _mapBrowserVIPExpireDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _gis4CADVIPExpireDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _mapDownloaderVIPExpireDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _machineCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _ip;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _mapBrowserLastLoginDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _gis4CADLastLoginDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _mapDownloaderLastLoginDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapBrowserSoftVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _gis4CADSoftVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapDownloaderSoftVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapBrowserMachineCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _gis4CADMachineCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapDownloaderMachineCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapBrowserIP;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _gis4CADIP;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _mapDownloaderIP;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _map3DBrowserLastLoginDate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _map3DBrowserSoftVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _map3DBrowserMachineCode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _map3DBrowserIP;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _map3DBrowserVIPExpireDate;

        /// <summary>
        /// Static and not cached: each read builds a separate model, so edits to the returned
        /// object reach the settings only when a model is assigned back to Default.
        /// </summary>
        public static UserModel Default
        {
            // NoInlining, used on every accessor in this class, stops the JIT from inlining the
            // accessor, so each call stays a real method call that shows up in stack traces and
            // profilers.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only Email and Password are filled in; ID, UserName and every other property
                // come back at their defaults, such as 0 and null.
                return new UserModel()
                { 
                    Email = Settings.Default.Email,
                    Password = Settings.Default.Password
                };
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning null is ignored and leaves the saved values untouched.
                if (value != null)
                {
                    // Only these two values are copied; the assigned model's other properties are
                    // not stored anywhere.
                    Settings.Default.Email = value.Email;
                    Settings.Default.Password = value.Password;
                    // Save is called once, after both assignments, so the email and password are
                    // saved together rather than one at a time.
                    Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// 获取或设置对象的ID
        /// </summary>
        public int ID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The field is set before Notify so that handlers reading ID inside the callback
                // see the new value. There is no equality check, so setting ID to 5 twice raises
                // two events; the other notifying setters behave the same way.
                _id = value;
                Notify("ID");
            }
        }

        /// <summary>
        /// 获取或设置对象的用户名
        /// </summary>
        public string UserName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _userName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _userName = value;
                Notify("UserName");
            }
        }

        /// <summary>
        /// 获取或设置对象的公司名称
        /// </summary>
        public string Company
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _company; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _company = value;
                Notify("Company");
            }
        }

        /// <summary>
        /// 获取或设置对象的邮箱（电子邮箱接受激活码和其他服务）
        /// </summary>
        public string Email
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _email; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Together with Password, this is one of the two values the Default setter copies
                // into the settings.
                _email = value;
                Notify("Email");
            }
        }

        /// <summary>
        /// 获取或设置对象的密码（注册时第一次输入）
        /// </summary>
        public string Password
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _password; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _password = value;
                Notify("Password");
            }
        }

        /// <summary>
        /// 获取或设置对象的对象的密码（注册时第二次输入）
        /// </summary>
        public string Password2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _password2; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Password2 is stored separately, and nothing in this class compares it with
                // Password.
                _password2 = value;
                Notify("Password2");
            }
        }

        /// <summary>
        /// 获取或设置对象的验证码
        /// </summary>
        public string ValideCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _valideCode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _valideCode = value;
                Notify("ValideCode");
            }
        }

        /// <summary>
        /// 获取或设置对象的兑换码额外奖励的虚拟币数量
        /// </summary>
        public int ConvertCoin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _ConvertCoin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // There is no range check, so a negative or zero count is stored and announced
                // exactly as given.
                _ConvertCoin = value;
                Notify("ConvertCoin");
            }
        }

        /// <summary>
        /// From here on the setters only store the value and never call Notify. A control bound to
        /// one of these properties keeps its old display unless some code calls the public Notify
        /// with the property's name.
        /// </summary>
        public bool? IsPay
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isPay;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._isPay = value;
            }
        }
        public bool? IsPermanent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._isPermanent;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._isPermanent = value;
            }
        }
        /// <summary>
        /// Being nullable lets an absent date be told apart from any real DateTime value, including
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? ExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._expireDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._expireDate = value;
            }
        }
        /// <summary>
        /// Each prefixed group (MapBrowser, GIS4CAD, MapDownloader, Map3DBrowser) has its own VIP
        /// expiry, last login date, software version, machine code and IP. The unprefixed
        /// ExpireDate, MachineCode and IP are separate fields and are not derived from any group.
        /// </summary>
        public DateTime? MapBrowserVIPExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapBrowserVIPExpireDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapBrowserVIPExpireDate = value;
            }
        }
        public DateTime? GIS4CADVIPExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._gis4CADVIPExpireDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._gis4CADVIPExpireDate = value;
            }
        }
        public DateTime? MapDownloaderVIPExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapDownloaderVIPExpireDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapDownloaderVIPExpireDate = value;
            }
        }
        /// <summary>
        /// Machine codes and IP strings are stored as given, with no format check and no trimming.
        /// </summary>
        public string MachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._machineCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._machineCode = value;
            }
        }
        public string IP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._ip;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._ip = value;
            }
        }

        public DateTime? MapBrowserLastLoginDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapBrowserLastLoginDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapBrowserLastLoginDate = value;
            }
        }
        public DateTime? GIS4CADLastLoginDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._gis4CADLastLoginDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._gis4CADLastLoginDate = value;
            }
        }
        public DateTime? MapDownloaderLastLoginDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapDownloaderLastLoginDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapDownloaderLastLoginDate = value;
            }
        }
        public string MapBrowserSoftVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapBrowserSoftVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapBrowserSoftVersion = value;
            }
        }
        public string GIS4CADSoftVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._gis4CADSoftVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._gis4CADSoftVersion = value;
            }
        }
        public string MapDownloaderSoftVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapDownloaderSoftVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapDownloaderSoftVersion = value;
            }
        }
        public string MapBrowserMachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapBrowserMachineCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapBrowserMachineCode = value;
            }
        }
        public string GIS4CADMachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._gis4CADMachineCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._gis4CADMachineCode = value;
            }
        }
        public string MapDownloaderMachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapDownloaderMachineCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapDownloaderMachineCode = value;
            }
        }
        public string MapBrowserIP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapBrowserIP;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapBrowserIP = value;
            }
        }
        public string GIS4CADIP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._gis4CADIP;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._gis4CADIP = value;
            }
        }
        public string MapDownloaderIP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._mapDownloaderIP;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._mapDownloaderIP = value;
            }
        }
        /// <summary>
        /// The Map3DBrowser group is declared in a different order from the other three groups but
        /// holds the same five kinds of value.
        /// </summary>
        public DateTime? Map3DBrowserLastLoginDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._map3DBrowserLastLoginDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._map3DBrowserLastLoginDate = value;
            }
        }

        public string Map3DBrowserSoftVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._map3DBrowserSoftVersion;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._map3DBrowserSoftVersion = value;
            }
        }
        public string Map3DBrowserMachineCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._map3DBrowserMachineCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._map3DBrowserMachineCode = value;
            }
        }
        public string Map3DBrowserIP
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._map3DBrowserIP;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._map3DBrowserIP = value;
            }
        }
        public DateTime? Map3DBrowserVIPExpireDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._map3DBrowserVIPExpireDate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._map3DBrowserVIPExpireDate = value;
            }
        }

        #endregion


        #region INotifyPropertyChanged 成员

        /// <summary>
        /// A single delegate field holds the combined invocation list, and null means there are no
        /// subscribers. The add and remove accessors replace the field with a new delegate rather
        /// than changing the existing one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性值发生变化时触发事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // This takes a snapshot of the current list; each pass of the loop tries to swap
                // in a list built from this snapshot.
                PropertyChangedEventHandler handler = this._propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    // Delegate.Combine with a null comparand returns value on its own, so the
                    // first subscription needs no special case. Adding the same handler twice
                    // makes it run twice per event.
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    // CompareExchange writes value2 only if the field still equals comparand, and
                    // it returns whatever the field held. For example, the field holds A and two
                    // threads add B and C. Thread one swaps A for A+B. Thread two's exchange then
                    // finds A+B instead of A, so it fails and loops again with A+B, producing
                    // A+B+C. No subscriber is lost.
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
            // This uses the same retry loop as add, but with Delegate.Remove. Removing a handler
            // that is not subscribed leaves the list unchanged, and removing the last handler sets
            // the field back to null. A handler subscribed twice loses only its last occurrence
            // per removal.
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                PropertyChangedEventHandler handler = this._propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, value2, comparand);
                }
                while ((object)handler != comparand);
            }
        }

        /// <summary>
        /// Notify is public, so outside code can raise a notification for any name, including
        /// properties whose setters never call it; the name is passed on unchecked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Notify(string propertyName)
        {
            // The field is read once into a local, so a concurrent remove that sets the field to
            // null between the check and the call cannot cause a NullReferenceException. Handlers
            // removed after this read still receive this one event.
            PropertyChangedEventHandler handler = this._propertyChanged;
            // Handlers run synchronously on the caller's thread, in subscription order, before the
            // calling setter returns.
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
