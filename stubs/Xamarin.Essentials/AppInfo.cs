// Stand-in for Xamarin.Essentials (not served here): AppInfo read from the entry assembly's version.
using System;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        // Major.Minor.Build of the entry assembly (the phone's versionName).
        public static string VersionString
        {
            get
            {
                var v = EntryVersion;
                return $"{v.Major}.{v.Minor}.{Math.Max(v.Build, 0)}";
            }
        }

        // The revision part (the phone's versionCode).
        public static string BuildString => Math.Max(EntryVersion.Revision, 0).ToString();

        private static Version EntryVersion =>
            (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName().Version ?? new Version(1, 0);
    }
}
