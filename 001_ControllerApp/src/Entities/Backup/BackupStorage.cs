/*
 * Holds one string key and its string value for backup.
 */
namespace ControllerApp.Entities.Backup
{
    public class BackupStorage
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
