/*
 * An application login with username, password and role, tied to one AccessRights record through
 * the non-nullable AccessRightsId.
 */
using ControllerApp.Constants;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class User
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int AccessRightsId { get; set; }
        public Roles Role { get; set; }

        public virtual AccessRights AccessRights { get; set; }
    }
}
