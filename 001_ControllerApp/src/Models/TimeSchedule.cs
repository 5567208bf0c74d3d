/*
 * TimeScheduleVm is a bindable day entry with a weekday, schedule id and two period items.
 * ConvertToTimeScheduleList builds those two period items from a stored TimeSchedule, or blank
 * ones when none is passed.
 */
using System;
using System.Collections.Generic;
using ControllerApp.Entities;
using ControllerApp.Resources;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    public class TimeScheduleVm : BindableBase
    {
        private DayOfWeek _weekDay;
        private int _keyAccessScheduleId;
        private TimeScheduleListItemVm _period1;
        private TimeScheduleListItemVm _period2;

        public int Id { get; set; }

        public DayOfWeek WeekDay
        {
            get => _weekDay;
            set => SetProperty(ref _weekDay, value);
        }

        public int KeyAccessScheduleId
        {
            get => _keyAccessScheduleId;
            set => SetProperty(ref _keyAccessScheduleId, value);
        }

        public TimeScheduleListItemVm Period1
        {
            get => _period1;
            set => SetProperty(ref _period1, value);
        }

        public TimeScheduleListItemVm Period2
        {
            get => _period2;
            set => SetProperty(ref _period2, value);
        }
    }

    public static class TimeScheduleExtentions
    {
        /// <summary>
        /// Always returns exactly two items, indexed 1 and 2, one for each period of the day, and
        /// both share the day's schedule id. A null dayTimes gives id 0, zero start and end times
        /// and the NotSet title in each.
        /// </summary>
        public static List<TimeScheduleListItemVm> ConvertToTimeScheduleList(TimeSchedule dayTimes = null)
        {
            return new List<TimeScheduleListItemVm>
            {
                new TimeScheduleListItemVm
                {
                    // Title shows the period as hours:minutes, such as 08:00 - 17:30, only when
                    // both its start and end are present; otherwise it shows NotSet while the
                    // times fall back to zero. The second item does the same with StartTime2 and
                    // EndTime2.
                    Index = 1,
                    TimeScheduleId = dayTimes?.Id ?? 0,
                    StartTime = dayTimes?.StartTime1 ?? new TimeSpan(),
                    EndTime = dayTimes?.EndTime1 ?? new TimeSpan(),
                    Title = (dayTimes?.StartTime1 != null && dayTimes?.EndTime1 != null)
                        ? $"{dayTimes.StartTime1:hh\\:mm} - {dayTimes.EndTime1:hh\\:mm}"
                        : AppResource.NotSet
                },
                new TimeScheduleListItemVm
                {
                    Index = 2,
                    TimeScheduleId = dayTimes?.Id ?? 0,
                    StartTime = dayTimes?.StartTime2 ?? new TimeSpan(),
                    EndTime = dayTimes?.EndTime2 ?? new TimeSpan(),
                    Title = (dayTimes?.StartTime2 != null && dayTimes?.EndTime2 != null)
                        ? $"{dayTimes.StartTime2:hh\\:mm} - {dayTimes.EndTime2:hh\\:mm}"
                        : AppResource.NotSet
                }
            };
        }
    }
}
