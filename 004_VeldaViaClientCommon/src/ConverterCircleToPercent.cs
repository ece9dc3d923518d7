/*
 * Parses the value's text as a double and scales it by 10/36, turning degrees of a circle into a
 * percent; converting back always throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace VeldaVia.Client.Common
{
    public class ConverterCircleToPercent : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The int cast truncates, so 100 gives 1000/36 = 27.7 and returns 27.
            return (int)(double.Parse(value.ToString()) * 10 / 36);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NullReferenceException();
        }
    }
}
