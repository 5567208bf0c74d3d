/*
 * Bindable item for one time period of a schedule day: its position index, owning schedule id,
 * start and end times and display title, plus a swipe flag.
 */
using System;
using ControllerApp.Interfaces;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    public class TimeScheduleListItemVm : BindableBase, ISwipeItem
    {
        private int _timeScheduleId;
        private TimeSpan _startTime;
        private TimeSpan _endTime;
        private string _title;
        /// <summary>
        /// Index and IsSwiped are plain properties and raise no change notification, unlike the
        /// others.
        /// </summary>
        public int Index { get; set; }

        public int TimeScheduleId
        {
            get => _timeScheduleId;
            set => SetProperty(ref _timeScheduleId, value);
        }

        public TimeSpan StartTime
        {
            get => _startTime;
            set => SetProperty(ref _startTime, value);
        }

        public TimeSpan EndTime
        {
            get => _endTime;
            set => SetProperty(ref _endTime, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsSwiped { get; set; }
    }
}
