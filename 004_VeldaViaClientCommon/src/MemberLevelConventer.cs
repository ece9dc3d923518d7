/*
 * A WPF value converter that shows a MemberLevel's coin range as "min~max", for example 100 and
 * 500 giving "100~500". ConvertBack hands the value back unchanged.
 */
using System;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace VeldaVia.Client.Common
{
    public class MemberLevelConventer : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;
            MemberLevel m = value as MemberLevel;
            // The range is blanked only when both bounds are zero, so 0 and 50 still gives "0~50".
            if (m.ConvertCoinMin == 0 && m.ConvertCoinMax == 0)
                return "";
            return m.ConvertCoinMin.ToString() + "~" + m.ConvertCoinMax.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;

        }
    }
}
