using System;
using ControllerApp.Extensions;
using ControllerApp.Models.Controller;
using Xamarin.Forms;

namespace ControllerApp.Converters.Reports
{
    /// <summary>
    /// Maps a controller event type to the text of its report row; one-way only.
    /// </summary>
    public class ReportEventToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ControllerEventType eventType)
            {
                return eventType.GetEventText();
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
