// Stand-in for Xamarin.Essentials (not served here): DeviceInfo describing this machine as the phone (an Android phone).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public readonly struct DeviceIdiom
    {
        private readonly string _name;
        private DeviceIdiom(string name) => _name = name;
        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public override string ToString() => _name ?? string.Empty;
    }

    public readonly struct DevicePlatform
    {
        private readonly string _name;
        private DevicePlatform(string name) => _name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Phone and Android, whatever the host, whereas Essentials reports the real
        /// device's idiom and platform.
        /// </summary>
        public static DeviceIdiom Idiom => DeviceIdiom.Phone;

        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// The host machine's name and OS version, not the phone's.
        /// </summary>
        public static string Name => Environment.MachineName;

        public static string VersionString => Environment.OSVersion.Version.ToString();

        // The machine's vendor as the firmware reports it (Linux DMI), else "Unknown".
        public static string Manufacturer
        {
            get
            {
                const string path = "/sys/class/dmi/id/sys_vendor";
                try
                {
                    var vendor = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
                    return string.IsNullOrEmpty(vendor) ? "Unknown" : vendor;
                }
                catch (IOException)
                {
                    return "Unknown";
                }
                catch (UnauthorizedAccessException)
                {
                    return "Unknown";
                }
            }
        }
    }
}
