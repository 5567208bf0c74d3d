// Stand-in for Xamarin.Essentials (not served here): Share shows the shared file on the host screen.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
                throw new ArgumentException("A file to share is required.", nameof(request));
            request.File.EnsureExists();
            HostScreen.LastShareRequest = request;
            HostScreen.Show?.Invoke($"[share] file: {request.File.FullPath} title: {request.Title}");
            return Task.CompletedTask;
        }
    }
}
