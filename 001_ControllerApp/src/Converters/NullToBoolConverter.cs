using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// WhenNull for a null value and its opposite for anything else; one-way only.
    /// </summary>
    public class NullToBoolConverter : IValueConverter
    {
        public bool WhenNull { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? WhenNull : !WhenNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
