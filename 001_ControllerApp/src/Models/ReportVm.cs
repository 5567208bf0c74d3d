/*
 * View model for one report event row. It resolves the app settings service on construction and
 * uses it to format EventTime into the display Date. Setting EventTime, LocationName or
 * ControllerName also raises a change for the derived Date or Name, so bindings on those refresh
 * too.
 */
using System;
using Prism.Mvvm;
using ControllerApp.Interfaces;
using ControllerApp.Interfaces.Storage;
using ControllerApp.Models.Controller;
using Xamarin.Forms.Internals;
using CommonServiceLocator;

namespace ControllerApp.Models
{
    public class ReportVm : BindableBase
    {
        private readonly IAppSettingsService _appSettingsService;
        public ReportVm()
        {
            // Resolved once per instance; the date and time formats are read again on every Date
            // read, so a changed format shows on the next read.
            _appSettingsService = ServiceLocator.Current.GetInstance<IAppSettingsService>();
        }

        public int Id { get; set; }

        private DateTimeOffset _eventTime;
        public DateTimeOffset EventTime
        {
            get => _eventTime;
            set => SetProperty(ref _eventTime, value, () => RaisePropertyChanged(nameof(Date)));
        }

        public ControllerEventType Event { get; set; }

        public int EventSource { get; set; }

        private string _locationName;
        public string LocationName
        {
            get => _locationName;
            set => SetProperty(ref _locationName, value, () => RaisePropertyChanged(nameof(Name)));
        }

        private string _controllerName;
        public string ControllerName
        {
            get => _controllerName;
            set => SetProperty(ref _controllerName, value, () => RaisePropertyChanged(nameof(Name)));
        }

        private string _userName;
        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string Photo { get; set; }

        public int ControllerId { get; set; }

        /// <summary>
        /// Joins the date and time formats with a space, so dd.MM.yyyy and HH:mm give
        /// day.month.year followed by hours:minutes.
        /// </summary>
        public string Date { get => this.EventTime.ToString($"{_appSettingsService.DateFormat} {_appSettingsService.TimeFormat}") ?? String.Empty; }
        /// <summary>
        /// Controller name, a space, then location name; a null part adds nothing, so the result
        /// may start or end with the space.
        /// </summary>
        public string Name { get => ControllerName + ' ' + LocationName; }
    }
}
