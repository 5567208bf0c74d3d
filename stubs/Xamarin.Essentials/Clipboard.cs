// Stand-in for Xamarin.Essentials (not served here): Clipboard text kept in memory and shown on the host screen.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        public static Task SetTextAsync(string text)
        {
            HostScreen.LastClipboardText = text;
            HostScreen.Show?.Invoke($"[clipboard] copied: {text}");
            return Task.CompletedTask;
        }
    }
}
