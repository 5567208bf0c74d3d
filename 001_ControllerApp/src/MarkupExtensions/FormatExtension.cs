/*
 * XAML markup extension that returns a date or a time format string, taken from the app settings
 * service when the service locator returns one, or from a built-in fallback otherwise.
 */
using CommonServiceLocator;
using ControllerApp.Interfaces.Storage;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{

    [ContentProperty("DateType")]
    public class FormatExtension : IMarkupExtension
    {
        public DateType DateType { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var settings = ServiceLocator.Current.GetInstance<IAppSettingsService>();
            if(settings != null)
            {
                // Any DateType other than Date selects the time format.
                return DateType == DateType.Date ? settings.DateFormat : settings.TimeFormat;
            }

            return DateType == DateType.Date ? "dd.MM.yyyy" : "HH:mm";
        }
    }
}
