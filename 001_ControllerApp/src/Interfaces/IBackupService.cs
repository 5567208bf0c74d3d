using System.Threading.Tasks;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// Copies the database, with the app settings and key user photos, to a file and back.
    /// </summary>
    public interface IBackupService
    {
        Task BackupDb(string databasePath);
        Task RestoreDb(string databasePath);
        Task RestoreDb(byte[] data);
    }
}
