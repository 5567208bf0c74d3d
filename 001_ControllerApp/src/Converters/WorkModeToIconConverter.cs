/*
 * One-way converter that picks an icon for a control point. A missing or non-ControlPointVm value
 * gets the generic control-points icon, and an LRE2RS485 device gets the router icon whatever its
 * work mode. Otherwise the work-mode code selects the one-way, two-way or turnstile icon, and any
 * other code falls back to the generic icon.
 */
using System;
using ControllerApp.Controls;
using ControllerApp.Helpers;
using ControllerApp.Models;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    public class WorkModeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var controlPoint = value as ControlPointVm;
            if(controlPoint == null)
                return ImageNameHelper.ControlPoints;

            if(controlPoint.Device == Models.Controller.DeviceType.LRE2RS485)
                return ImageNameHelper.RouterIcon;

            switch (controlPoint.WorkModeCode)
            {
                case Entities.WorkMode.OneDirection: 
                    return ImageNameHelper.OneWay;

                case Entities.WorkMode.TwoDirection: 
                    return ImageNameHelper.TwoWay;

                case Entities.WorkMode.TurrnstileMode:
                    return ImageNameHelper.Turnstile;
                
                default:
                    return ImageNameHelper.ControlPoints;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
