using System;
using ControllerApp.Controls;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// True when a GridRow's RowContent is the mode given as the parameter; one-way only.
    /// </summary>
    public class GridRowToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is GridRowContent rowContent && parameter is GridRowContent visibleContent)
            {
                return rowContent == visibleContent;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
