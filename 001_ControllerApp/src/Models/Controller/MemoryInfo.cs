/*
 * Counts and sizes reported for a controller's storage, covering users, events, schedules,
 * encryption keys and the file system, plus its device type and version text.
 */
namespace ControllerApp.Models.Controller
{
    public class MemoryInfo
    {
        public int TotalUsers { get; set; }
        public int UsersFileSize { get; set; }
        public int TotalEvents { get; set; }
        public int TotalSchedules { get; set; }
        public int TotalEncryptionKeys { get; set; }
        public int FileSystemSize { get; set; }
        public DeviceType Device { get; set; }
        public string DeviceVersion { get; set; }
    }
}
