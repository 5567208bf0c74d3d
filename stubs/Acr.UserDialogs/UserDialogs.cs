// Stand-in for Acr.UserDialogs (not served here): UserDialogs.Instance shows loading and toast text on the host's screen (console) and raises Shown.
using System;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        /// <summary>
        /// Unlike Acr.UserDialogs, which shows native dialogs over the top activity, this stub only
        /// writes each dialog to the console as a line and raises Shown. The activity factory
        /// passed to Init is stored but never used.
        /// </summary>
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();

        // Android: the dialogs are shown over the activity this returns.
        internal static Func<Android.App.Activity> TopActivityFactory { get; private set; }

        public static void Init(Func<Android.App.Activity> topActivityFactory)
        {
            TopActivityFactory = topActivityFactory ?? throw new ArgumentNullException(nameof(topActivityFactory));
        }

        // Every line put on the screen ("[toast] ...", "[loading] ...") is also passed here.
        public static event Action<string> Shown;

        internal static void Show(string line)
        {
            Console.WriteLine(line);
            Shown?.Invoke(line);
        }
    }

    internal sealed class ConsoleUserDialogs : IUserDialogs
    {
        private readonly object _gate = new object();
        private bool _loading;

        public void ShowLoading(string title)
        {
            lock (_gate) _loading = true;
            UserDialogs.Show("[loading] " + (title ?? string.Empty));
        }

        public void HideLoading()
        {
            lock (_gate)
            {
                if (!_loading) return;
                _loading = false;
            }
            UserDialogs.Show("[loading] hidden");
        }

        public IDisposable Toast(ToastConfig config)
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            var line = "[toast] " + config.Message;
            if (config.Action != null && !string.IsNullOrEmpty(config.Action.Text))
                line += " [" + config.Action.Text + "]";
            UserDialogs.Show(line);
            return new Dismiss(config.Message);
        }

        private sealed class Dismiss : IDisposable
        {
            private string _message;
            public Dismiss(string message) { _message = message; }

            public void Dispose()
            {
                var message = System.Threading.Interlocked.Exchange(ref _message, null);
                if (message != null) UserDialogs.Show("[toast] dismissed: " + message);
            }
        }
    }
}
