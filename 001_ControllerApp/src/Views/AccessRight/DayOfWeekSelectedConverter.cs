using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ControllerApp.Views.AccessRight
{
    /// <summary>
    /// True when the bound list of days holds the day given as the converter parameter; the
    /// schedule page marks each weekday row with it.
    /// </summary>
    public class DayOfWeekSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is List<DayOfWeek> days && parameter is DayOfWeek day && days.Contains(day);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
