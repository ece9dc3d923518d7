/*
 * Holds one conversion record (email, coin amount, description and creation date) for data
 * binding, using the same store-then-Notify setters as the config model, so every assignment
 * raises PropertyChanged even when the value does not change. Until set, ConvertCoin reads 0 and
 * CreateDate reads DateTime.MinValue, the defaults for int and DateTime, while Email and
 * Description read null.
 */
using VeldaVia.Client.Common;
using SimpleMvvmToolkit;
using Telerik.Windows.Controls;
using System.ComponentModel;
using ZXing.Common;
using ZXing.QrCode;
using ZXing;
using System.Windows;
using Newtonsoft.Json.Linq;
using VeldaVia.IO;
using VeldaVia.IO.Base;
using System.Runtime.CompilerServices;

namespace VeldaVia.Client.Common
{
    public class ConvertCoinDetailModel : INotifyPropertyChanged
    {
        private string _email;

        public string Email
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _email; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _email = value; Notify("Email"); }
        }

        private int _convertCoin;

        public int ConvertCoin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _convertCoin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _convertCoin = value; Notify("ConvertCoin"); }
        }
        private string _description;

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _description; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _description = value; Notify("Description"); }
        }
        /// <summary>
        /// DateTime is a value type and is never null, so an unset date shows up as
        /// DateTime.MinValue rather than as an empty value, and display code must test for that
        /// default itself.
        /// </summary>
        private System.DateTime _createDate;

        public System.DateTime CreateDate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _createDate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _createDate = value; Notify("CreateDate"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so outside code can raise a change for any name, including one that matches no
        /// property; handlers receive whatever string is passed.
        /// </summary>
        public void Notify(string propertyName)
        {
            // The local copy keeps a listener that unsubscribes between the check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
