/*
 * Binding converter that lets several controls select a single LedForm, with one LedForm passed as
 * the parameter of each control. Convert reports whether the bound value equals the parameter.
 * ConvertBack returns the parameter when its control turns on and the last selected form when it
 * turns off.
 */
using System;
using ControllerApp.Entities;
using ControllerApp.Helpers;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    public class SelectedLedFormConverter : IValueConverter
    {
        private LedForm _previousLedForm;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is LedForm type && parameter is LedForm control)
            {
                return type == control;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value is bool flag) && parameter is LedForm type)
            {
                if (flag)
                {
                    _previousLedForm = type;
                    return type;
                }

                return _previousLedForm;
            }

            return null;
        }
    }
}
