/*
 * Binding converter that maps a UserKeyType to true when it equals the key type passed as the
 * parameter. Back-conversion yields the parameter for true and null for false, so an unselected
 * control sends null to the source.
 */
using System;
using ControllerApp.Constants;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    public class UserKeyTypeTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is UserKeyType type && parameter is UserKeyType control)
            {
                return type == control;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value is bool flag) && parameter is UserKeyType type)
            {
                return flag ? (UserKeyType?)type : null;
            }

            return null;
        }
    }
}
