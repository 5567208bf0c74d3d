/*
 * AutoMapper value converter that turns a timestamp paired with a DateType into display text. The
 * timestamp is shifted to the device's local offset, then formatted with the app's date format for
 * DateType.Date and with the time format for any other value.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using AutoMapper;
using ControllerApp.Interfaces.Storage;
using ControllerApp.MarkupExtensions;

namespace ControllerApp.Converters.Reports
{
    public class ReportAutomapperFormatConverter : IValueConverter<KeyValuePair<DateTimeOffset, DateType>, string>
    {
        private readonly IAppSettingsService _appSettingsService;
        public ReportAutomapperFormatConverter(IAppSettingsService appSettingsService)
        {
            _appSettingsService = appSettingsService;
        }

        public string Convert(KeyValuePair<DateTimeOffset, DateType> sourceMember, ResolutionContext context)
        {
            var value = sourceMember.Key;
            value = value.ToLocalTime();
            return value.ToString(sourceMember.Value == DateType.Date? _appSettingsService.DateFormat: _appSettingsService.TimeFormat);
        }
    }
}
