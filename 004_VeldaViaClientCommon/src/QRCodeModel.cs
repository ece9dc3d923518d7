/*
 * Plain record of a payment order returned with a QR value. Every field, including prices and
 * times, is held as a string, so nothing here parses, validates or compares values. It raises no
 * change notifications, and each property is null until set.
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
    public class QRCodeModel
    {
        public string order_sn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string out_order_sn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string pay_way
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// price and pay_price are both text, so any arithmetic or comparison between them needs
        /// parsing first, and a malformed string fails only at that point, not on assignment.
        /// </summary>
        public string price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string pay_price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// expire_in, expire_at and server_time are strings with no format enforced here, so code
        /// that computes a deadline must parse them into numbers or dates itself.
        /// </summary>
        public string expire_in
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string expire_at
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string cloud_status
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string server_time
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        public string qr_type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// qr_price is kept apart from price and pay_price, and nothing here ties the three
        /// together or checks that they agree.
        /// </summary>
        public string qr_price
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// qr holds its value as one string, and a null or empty value passes through unchecked.
        /// </summary>
        public string qr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
