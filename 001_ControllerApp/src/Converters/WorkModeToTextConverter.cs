/*
 * Mirrors WorkModeToIconConverter with AppResource text instead of icons. A missing or
 * non-ControlPointVm value reads Unknown, and an LRE2RS485 device reads Router before its work
 * mode is checked. Otherwise the work-mode code picks the OneDirection, TwoDirection or
 * TurrnstileMode text, with Unknown for any other code. Converting back throws.
 */
using System;
using ControllerApp.Controls;
using ControllerApp.Helpers;
using ControllerApp.Models;
using ControllerApp.Resources;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    public class WorkModeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var controlPoint = value as ControlPointVm;
            if (controlPoint == null)
                return AppResource.Unknown;

            if(controlPoint.Device == Models.Controller.DeviceType.LRE2RS485)
                return AppResource.Router;

            switch (controlPoint.WorkModeCode)
            {
                case Entities.WorkMode.OneDirection:
                    return AppResource.OneDirection;

                case Entities.WorkMode.TwoDirection:
                    return AppResource.TwoDirection;

                case Entities.WorkMode.TurrnstileMode:
                    return AppResource.TurrnstileMode;

                default:
                    return AppResource.Unknown;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
