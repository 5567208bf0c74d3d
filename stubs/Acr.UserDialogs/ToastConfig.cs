// Stand-in for Acr.UserDialogs (not served here): a toast's text, colours, duration and optional action.
using System;
using System.Drawing;

namespace Acr.UserDialogs
{
    public class ToastConfig
    {
        public static TimeSpan DefaultDuration { get; set; } = TimeSpan.FromSeconds(2.5);

        public ToastConfig(string message)
        {
            Message = message;
        }

        internal string Message { get; }
        public Color BackgroundColor { get; set; }
        public Color MessageTextColor { get; set; }
        public TimeSpan Duration { get; set; } = DefaultDuration;
        public ToastAction Action { get; set; }
    }

    public class ToastAction
    {
        public string Text { get; set; }
        public Action Action { get; set; }
    }
}
