/*
 * Holds a conversion type, a coin amount and a comment for data binding. Every setter stores the
 * field and then calls Notify, so PropertyChanged fires on each assignment, even when the new
 * value equals the old one, and a listener reading the property back sees the new value.
 */
using VeldaVia.Client.Common;
using SimpleMvvmToolkit;
using Telerik.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using VeldaVia.IO;

namespace VeldaVia.Client.Common
{
    public class ConvertCoinConfigModel : INotifyPropertyChanged
    {
        private string _convertType;

        public string ConvertType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _convertType; }
            // NoInlining keeps this accessor a real method call instead of letting the JIT inline
            // it; the stored value is unaffected.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _convertType = value; Notify("ConvertType"); }
        }
        private int _convertCoin;

        public int ConvertCoin
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _convertCoin; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _convertCoin = value; Notify("ConvertCoin"); }
        }
        private string _comment;

        public string Comment
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _comment; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _comment = value; Notify("Comment"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass their names as literal strings, so renaming a property without updating its
        /// string leaves bound listeners unrefreshed.
        /// </summary>
        public void Notify(string propertyName)
        {
            // Copying the delegate to a local means a listener removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }
    }
}
