using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// True when the bound value equals the parameter, so each radio-style control is bound with
    /// its own option as the parameter.
    /// </summary>
    public class EqualToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Checking writes the control's option back. Unchecking gives null, which a
            // non-nullable source such as an enum rejects, so it keeps the option chosen since.
            return value is bool flag && flag ? parameter : null;
        }
    }
}
