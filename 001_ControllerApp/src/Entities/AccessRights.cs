/*
 * Stores one set of permission flags for an application user, linked through the nullable UserId.
 * Every flag defaults to true, so a new record grants everything until a flag is switched off. The
 * first six flags are nullable and can also hold null; the last four cannot.
 */
using ControllerApp.Constants;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class AccessRights
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)]  public int Id { get; set; }
        public int? UserId { get; set; }

        // Navigation properties
        public virtual User User { get; set; }

        public bool? ControlPoints { get; set; } = true;
        public bool? KeyUsers { get; set; } = true;
        public bool? KeyUsersRights { get; set; } = true;
        public bool? Reports { get; set; } = true;
        public bool? Locations { get; set; } = true;
        public bool? Departments { get; set; } = true;

        public bool OnlineEvents { get; set; } = true;
        public bool ManualControl { get; set; } = true;
        public bool Settings { get; set; } = true;
        public bool AdditionalFeatures { get; set; } = true;
    }
}
