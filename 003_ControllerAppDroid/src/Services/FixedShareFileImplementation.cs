using System.Threading.Tasks;
using ControllerApp.Interfaces;
using Serilog;
using Xamarin.Essentials;

namespace ControllerApp.Droid.Services
{
    /// <summary>
    /// Shares a file already on the device through the platform's share sheet (Xamarin.Essentials Share).
    /// </summary>
    public class FixedShareFileImplementation : ICustomShareFile
    {
        public void ShareLocalFile(string localFilePath, string title = "", string mimeType = "")
        {
            // Without a mime type the share sheet takes it from the file's extension.
            var file = string.IsNullOrEmpty(mimeType) ? new ShareFile(localFilePath) : new ShareFile(localFilePath, mimeType);
            Share.RequestAsync(new ShareFileRequest { Title = title, File = file })
                .ContinueWith(t => Log.Error(t.Exception, nameof(ShareLocalFile)), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
