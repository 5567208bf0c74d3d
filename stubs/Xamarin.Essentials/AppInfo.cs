// Stand-in for Xamarin.Essentials (not served here): AppInfo read from the app's AndroidManifest.xml, which the host carries beside itself as a phone has it in the app's package.
using System;
using System.IO;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";

        // The manifest's versionName.
        public static string VersionString => (string)Manifest.Attribute(Android + "versionName");

        // The manifest's versionCode.
        public static string BuildString => (string)Manifest.Attribute(Android + "versionCode");

        private static XElement Manifest => XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
    }
}
