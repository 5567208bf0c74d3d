/*
 * A saved report filter with a required name. Each criterion is a separate optional field: a date
 * range, a department, location, control point or key user (each as an id plus its navigation),
 * and a time window from StartTimeFrame to EndTimeFrame. EventType is not nullable, so it always
 * holds a value.
 */
using ControllerApp.Constants;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class ReportSettings
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        [Required] public string Name { get; set; } //Save name of filter 
        /* Filters Fields */

        // DateFilter
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }

        // EventFilter
        public EventType EventType { get; set; }

        // StaffFilter
        public int? DepartmentId { get; set; }

        public virtual Department Department { get; set; }

        public int? LocationId { get; set; }

        public virtual Location Location { get; set; }

        public int? ControlPointId { get; set; }

        public virtual ControlPoint ControlPoint { get; set; }

        public int? KeyUserId { get; set; }

        public virtual KeyUser KeyUser { get; set; }

        // TimeFilter
        public TimeSpan? StartTimeFrame { get; set; }
        public TimeSpan? EndTimeFrame { get; set; }
    }
}
