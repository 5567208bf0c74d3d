/*
 * Turns an AccessMode value into its annotation text through the Annotations extension method, for
 * a label placed beside a reader mode.
 */
using System;
using ControllerApp.Entities;
using ControllerApp.Extensions;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// The annotation shown beside an external reader mode; one-way only.
    /// </summary>
    public class AccessModeAnnotationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than an AccessMode, null included, gives an empty string rather than
            // null, so the label just shows nothing.
            if (value is AccessMode accessMode)
            {
                return accessMode.Annotations();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
