/*
 * Bindable report filter backed by a ReportSettings entity: a name, optional date and time-of-day
 * ranges, an event type, and optional department, location, control point and key user, each held
 * both as an id and as a view model.
 */
using System;
using ControllerApp.Interfaces;
using ControllerApp.Resources;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    public class ReportSettingsVm : EntityViewModel<Entities.ReportSettings>, ISwipeItem
    {
        private string _name;

        public int Id { get; set; }

        /// <summary>
        /// Only Name raises change notifications; the other properties change without telling
        /// bindings.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public Entities.EventType EventType { get; set; }

        public int? DepartmentId { get; set; }

        public DepartmentVm? Department { get; set; }

        public int? LocationId { get; set; }

        public LocationVm? Location { get; set; }

        public int? ControlPointId { get; set; }

        public ControlPointVm? ControlPoint { get; set; }

        public int? KeyUserId { get; set; }

        public KeyUserVm? KeyUser { get; set; }

        public TimeSpan? StartTimeFrame { get; set; }

        public TimeSpan? EndTimeFrame { get; set; }

        public bool IsSwiped { get; set; }
    }
}
