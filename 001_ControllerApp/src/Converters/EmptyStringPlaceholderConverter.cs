/*
 * Puts a set placeholder text in place of a missing value and passes any other value through as
 * its ToString text.
 */
using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// Shows Placeholder instead of a null or empty string; one-way only.
    /// </summary>
    public class EmptyStringPlaceholderConverter : IValueConverter
    {
        public string Placeholder { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string is converted first, so an int 0 shows "0".
            // Whitespace-only text is not empty, so it is kept.
            var text = value?.ToString();
            return string.IsNullOrEmpty(text) ? Placeholder : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
