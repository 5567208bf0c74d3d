using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// Picks one of two image sources from a bool; anything but true gives FalseIcon.
    /// </summary>
    public class BoolToIconConverter : IValueConverter
    {
        public ImageSource TrueIcon { get; set; }

        public ImageSource FalseIcon { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool flag && flag ? TrueIcon : FalseIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
