/*
 * Holds one key user's photo bytes and file name for backup.
 */
namespace ControllerApp.Entities.Backup
{
    public class BackupPhoto
    {
        public int KeyUserId { get; set; }
        public byte[] Photo { get; set; }
        public string Filename { get; set; }
    }
}
