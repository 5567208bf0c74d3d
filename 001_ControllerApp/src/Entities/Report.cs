/*
 * One controller event as stored: its time with offset, event type, the EventSource and
 * ControllerId numbers, and the control point. User is not mapped to a column and exists only on
 * the loaded object.
 */
using ControllerApp.Constants;
using ControllerApp.Models.Controller;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class Report
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public DateTimeOffset EventTime { get; set; }
        public ControllerEventType Event { get; set; }
        public int EventSource { get; set; }
        public int ControllerId { get; set; }

        [NotMapped] public KeyUser User { get; set; }

        // Navigation Properties

        public virtual ControlPoint ControlPoint { get; set; }
    }
}
