/*
 * App user data for binding: id, username, password and role, with access rights held both as an
 * id and as an entity.
 */
using ControllerApp.Constants;
using ControllerApp.Entities;
using Prism.Mvvm;

namespace ControllerApp.Models
{
    public class UserVm : BindableBase
    {
        public int Id { get; set; }

        public string Username { get; set; }
        public string Password { get; set; }

        public int AccessRightsId { get; set; }

        public Roles Role { get; set; }

        public AccessRights AccessRights { get; set; }
    }
}
