/*
 * One weekday of a KeyAccessSchedule, with up to two time windows: StartTime1 to EndTime1 and
 * StartTime2 to EndTime2. Any bound may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class TimeSchedule
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public int KeyAccessScheduleId { get; set; }
        public virtual KeyAccessSchedule KeyAccessSchedule { get; set; }
        public DayOfWeek WeekDay { get; set; }
        public TimeSpan? StartTime1 { get; set; }
        public TimeSpan? EndTime1 { get; set; }
        public TimeSpan? StartTime2 { get; set; }
        public TimeSpan? EndTime2 { get; set; }
        /// <summary>
        /// Indicates whether a schedule is enabled for a particular date.
        /// </summary>
        [NotMapped] public bool IsEnabled { get; set; }
    }
}
