// Stand-in for XamBasePacket (not served here): binding converter that picks one of two image names from a bool.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XamBasePacket.Converters
{
    public class BoolToIconConverter : IValueConverter
    {
        public string TrueIcon { get; set; }
        public string FalseIcon { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var icon = value is bool b && b ? TrueIcon : FalseIcon;
            if (icon != null && targetType != null && typeof(ImageSource).IsAssignableFrom(targetType))
                return ImageSource.FromFile(icon);
            return icon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
