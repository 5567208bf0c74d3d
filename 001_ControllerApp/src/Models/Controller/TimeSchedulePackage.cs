/*
 * Bundles a list of time schedules with the internal id of the control point they belong to.
 */
using ControllerApp.Entities;
using System.Collections.Generic;

namespace ControllerApp.Models.Controller
{
    public class TimeSchedulePackage
    {
        public List<TimeSchedule> TimeSchedules { get; set; }
        public int ControlPointInternalId { get; set; }
    }
}
