// Stand-in for Xamarin.Essentials (not served here): the host's text screen through which shared, launched, mailed, copied and picked things pass.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class HostScreen
    {
        // Shows one line on the screen; the host may replace it.
        public static Action<string> Show = Console.WriteLine;

        // Shows a prompt and returns the line the user types (null at end of input); read off the UI thread.
        public static Func<string, Task<string>> Ask = prompt => Task.Run(() =>
        {
            Console.Write(prompt);
            return Console.In.ReadLine();
        });

        public static ShareFileRequest LastShareRequest { get; internal set; }
        public static string LastClipboardText { get; internal set; }
        public static Uri LastLaunchedUri { get; internal set; }
        public static (string Subject, string Body, string[] To) LastEmail { get; internal set; }
    }
}
