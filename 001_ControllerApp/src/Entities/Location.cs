/*
 * Names a place that groups control points and that saved report filters can refer to.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class Location
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<ControlPoint> ControlPoints { get; set; }

        //Filter

        public virtual ICollection<ReportSettings> ReportSettings { get; set; }
    }
}
