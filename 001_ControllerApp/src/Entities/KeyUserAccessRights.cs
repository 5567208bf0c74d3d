/*
 * A named set of access rights shared by key users. Bindings lists the control points it is bound
 * to and the schedule for each.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    /// <summary>
    /// AcessRights
    /// </summary>
    public class KeyUserAccessRights
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        // Navigation properties

        public virtual ICollection<KeyUser> KeyUsers { get; set; }
        public virtual ICollection<KeyAccessBindControlPoint> Bindings { get; set; }
    }
}
