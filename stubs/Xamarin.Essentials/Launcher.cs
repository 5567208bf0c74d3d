// Stand-in for Xamarin.Essentials (not served here): Launcher shows the opened address or file on the host screen.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class OpenFileRequest
    {
        public string Title { get; set; }
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            // Always true here; Essentials returns false when no app on the device can open the
            // address.
            Open(uri, null);
            return Task.FromResult(true);
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("A file to open is required.", nameof(request));
            request.File.EnsureExists();
            Open(new Uri(request.File.FullPath), request.Title);
            return Task.CompletedTask;
        }

        private static void Open(Uri uri, string title)
        {
            HostScreen.LastLaunchedUri = uri;
            HostScreen.Show?.Invoke(title == null ? $"[launcher] open: {uri}" : $"[launcher] open: {uri} title: {title}");
        }
    }
}
