/*
 * Names one department, which is required, and links the key users in it and the saved report
 * filters that refer to it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ControllerApp.Entities
{
    public class Department
    {
        [Key][DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }
        [Required] public string Name { get; set; }

        //Navigation Props

        public virtual ICollection<KeyUser> KeyUsers { get; set; }

        public virtual ICollection<ReportSettings> ReportSettings { get; set; }
    }
}
