/*
 * Plain response shape holding a code and a message as strings and a nested QRCodeModel in data.
 * It raises no change notifications, and data stays null until it is assigned, so callers must
 * check it before reading its fields.
 */
using VeldaVia.Client.Common;
using SimpleMvvmToolkit;
using Telerik.Windows.Controls;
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
    public class JsonResponseQR
    {
        /// <summary>
        /// code is text, not a number, so any test against a status must be a string comparison.
        /// </summary>
        public string code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string msg
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public QRCodeModel data
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
