/*
 * Describes a person who holds access keys: contact details, key type, optional end date,
 * department, access rights and the keys themselves. IsActive starts true, while Antipassback and
 * LastSavedOffline start false.
 */
using ControllerApp.Constants;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class KeyUser
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public KeyType KeyType { get; set; }
        public DateTime? DateEnd { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int? DepartmentId { get; set; }
        public bool IsActive { get; set; } = true;

        // Navigation Propperties
        public virtual Department Department { get; set; }

        public int? KeyUserAccessRightsId { get; set; }
        public virtual KeyUserAccessRights KeyUserAccessRights { get; set; }
        public virtual ICollection<ReportSettings> ReportSettings { get; set; }
        public virtual ICollection<UserKey> Keys { get; set; }
        public bool Antipassback { get; set; }
        public bool LastSavedOffline { get; set; }

        public string Photo { get; set; }

        public int RemoteId { get; set; }

        /// <summary>
        /// Nulls Department and KeyUserAccessRights but keeps DepartmentId and
        /// KeyUserAccessRightsId, so those links remain only as ids.
        /// </summary>
        public void ClearNavigationProperties()
        {
            this.Department = null;
            this.KeyUserAccessRights = null;
        }
    }
}
