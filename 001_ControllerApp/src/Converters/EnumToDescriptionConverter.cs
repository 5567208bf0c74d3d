using System;
using XamBasePacket.Extensions;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// An enum value's [Description] text, or its name when it has none; one-way only.
    /// </summary>
    public class EnumToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Enum enumValue)
            {
                return enumValue.GetDescription();
            }

            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
