/*
 * Turns a bound flag into one of three caption strings held as properties on the converter.
 */
using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// Picks one of three texts from a bool? value; one-way only.
    /// </summary>
    public class BoolToTextConverter : IValueConverter
    {
        /// <summary>
        /// Texts left unset stay null, so for that case the label shows nothing.
        /// </summary>
        public string WhenTrue { get; set; }

        public string WhenFalse { get; set; }

        public string WhenNull { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bool? with a value arrives boxed as a plain bool. Null and any other type get
            // WhenNull.
            if (value is bool flag)
            {
                return flag ? WhenTrue : WhenFalse;
            }

            return WhenNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
