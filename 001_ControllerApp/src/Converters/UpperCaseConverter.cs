/*
 * One-way converter that upper-cases a bound value with invariant casing, turning non-strings into
 * text first; null stays null, and ConvertBack returns the value unchanged rather than restoring
 * case.
 */
using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    public class UpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string str)
            {
                return str.ToUpperInvariant();
            }

            return value?.ToString()?.ToUpperInvariant();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
