/*
 * Names an access schedule built from per-weekday TimeSchedule entries and lists the control-point
 * bindings that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class KeyAccessSchedule
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public string Name { get; set; }
        public virtual ICollection<TimeSchedule> Schedules { get; set; }
        public virtual ICollection<KeyAccessBindControlPoint> Bindings { get; set; }
    }
}
