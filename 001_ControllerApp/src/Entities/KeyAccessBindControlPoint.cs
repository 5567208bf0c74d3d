/*
 * Joins one set of key-user access rights, one control point and the schedule that applies there.
 * Each row holds those three foreign-key ids plus ControlPointInternalId, a separate number kept
 * beside ControlPointId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class KeyAccessBindControlPoint
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public int KeyUserAccessRightsId { get; set; }
        public int ControlPointId { get; set; }
        public int ControlPointInternalId { get; set; }
        public int KeyAccessScheduleId { get; set; }

        // Navigation Properties
        public virtual KeyAccessSchedule KeyAccessSchedule { get; set; }
        public virtual KeyUserAccessRights KeyUserAccessRights { get; set; }

        public virtual ControlPoint ControlPoint { get; set; }
    }
}
