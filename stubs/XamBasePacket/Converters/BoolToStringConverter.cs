// Stand-in for XamBasePacket (not served here): binding converter that picks one of three texts from a bool? value.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace XamBasePacket.Converters
{
    public class BoolToStringConverter : IValueConverter
    {
        public string TrueValue { get; set; }
        public string FalseValue { get; set; }
        public string NullValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
                return b ? TrueValue : FalseValue;
            return NullValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s)
            {
                if (s == TrueValue) return true;
                if (s == FalseValue) return false;
            }
            return null;
        }
    }
}
