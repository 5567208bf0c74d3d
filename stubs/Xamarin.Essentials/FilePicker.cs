// Stand-in for Xamarin.Essentials (not served here): FilePicker asks at the host screen for the path of a file on this machine and, as a phone does, hands the app a copy in its cache folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        // Null when the user cancels (an empty line or end of input) or names a file that does not exist.
        public static async Task<FileResult> PickAsync()
        {
            var answer = await HostScreen.Ask("[file picker] path of the file to pick (empty line cancels): ");
            var path = answer?.Trim().Trim('"');
            if (string.IsNullOrEmpty(path))
            {
                HostScreen.Show?.Invoke("[file picker] cancelled");
                return null;
            }

            var result = new FileResult(path);
            if (!File.Exists(result.FullPath))
            {
                HostScreen.Show?.Invoke($"[file picker] no such file: {result.FullPath}");
                return null;
            }

            HostScreen.Show?.Invoke($"[file picker] picked: {result.FullPath}");
            var copy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cache", Guid.NewGuid().ToString("N"), result.FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(result.FullPath, copy);
            return new FileResult(copy);
        }
    }
}
