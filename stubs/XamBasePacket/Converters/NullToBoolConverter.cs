// Stand-in for XamBasePacket (not served here): binding converter that maps null / not null to WhenNull / !WhenNull.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XamBasePacket.Converters
{
    public class NullToBoolConverter : IValueConverter
    {
        public bool WhenNull { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? WhenNull : !WhenNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
