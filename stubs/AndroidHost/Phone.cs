// Stand-in for Android (the phone): launches MainActivity on one UI thread, shows the screen and carries out typed touches, back presses and answers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public sealed class PhoneOptions
    {
        // The app's data folder (XDG_DATA_HOME, where LocalApplicationData points); null keeps this user's.
        public string DataDir;
        // The Wi-Fi radio's settings file (ANDROID_WIFI_SETTINGS).
        public string WifiFile;
        // Preferences seeded before launch: "key" stores the text, "key:bool", "key:int", "key:long", "key:double" store that type.
        public Dictionary<string, string> Preferences = new Dictionary<string, string>();
        // How long a command may keep the app busy before the screen is shown anyway.
        public TimeSpan Settle = TimeSpan.FromSeconds(5);
        public TimeSpan StartSettle = TimeSpan.FromSeconds(60);
    }

    public sealed class Phone : IDisposable
    {
        private readonly PhoneOptions _options;
        private readonly object _gate = new object();
        // What the app waits for an answer to: the line shown, and what an answer does (false: it does not answer).
        private readonly List<(string Text, Func<string, bool> Answer)> _questions = new List<(string, Func<string, bool>)>();
        private readonly List<string> _notices = new List<string>();
        private readonly List<string> _log = new List<string>();
        private readonly Action<string> _oldShow = HostScreen.Show;
        private readonly Func<string, Task<string>> _oldAsk = HostScreen.Ask;
        private readonly TextReader _oldIn = Console.In;
        private string _loading;
        private string _lastBody;
        private List<ScreenItem> _items = new List<ScreenItem>();
        private ControllerApp.Droid.MainActivity _activity;

        public UiThread Ui { get; } = new UiThread();
        // Raised (on any thread) when something arrives on its own: a toast, a dialog, a question, a crash.
        public event Action Changed;
        // Every notice shown since the start (toasts, loading, shares, clipboard, crashes, answers asked for).
        public IReadOnlyList<string> Log { get { lock (_gate) return _log.ToList(); } }
        // The numbered items of the screen last shown (what `tap N` and the others act on).
        public IReadOnlyList<ScreenItem> Items => _items;
        public bool HasQuestion { get { lock (_gate) return _questions.Count > 0; } }

        private Phone(PhoneOptions options) => _options = options;

        public static Phone Start(PhoneOptions options)
        {
            var phone = new Phone(options ?? new PhoneOptions());
            phone.Boot();   // Android's part: the process environment, then the activity's lifecycle.
            return phone;
        }

        private void Boot()
        {
            if (_options.DataDir != null)
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(_options.DataDir).FullName);
            if (_options.WifiFile != null)
                Environment.SetEnvironmentVariable("ANDROID_WIFI_SETTINGS", Path.GetFullPath(_options.WifiFile));
            foreach (var pair in _options.Preferences) Seed(pair.Key, pair.Value);

            HostScreen.Show = Notice;
            HostScreen.Ask = prompt => Ask("? " + prompt);
            UserDialogs.Shown += OnDialog;
            // The camera (ZXing's scanner) reads the QR text from standard input: here that is the next answer.
            Console.SetIn(new AnswerReader(this));
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (_, a) => OnAlert(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (_, a) => OnActionSheet(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (_, a) => OnPrompt(a));
            Ui.Crashed += ex => { Console.Error.WriteLine(ex); Notice($"[crash] {ex.GetType().Name}: {ex.Message}"); };
            Ui.Idle += ShowPages;

            Ui.Invoke(() =>
            {
                _activity = new ControllerApp.Droid.MainActivity();
                // The system hands the activity its base context: this machine's resources and configuration.
                _activity.Launch(Android.App.Application.Context ?? new Android.Content.Context(), null);
            });
            Settle(_options.StartSettle);
        }

        private static void Seed(string key, string value)
        {
            var colon = key.LastIndexOf(':');
            var type = colon > 0 ? key.Substring(colon + 1) : "";
            key = colon > 0 ? key.Substring(0, colon) : key;
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            Action set = type switch
            {
                "" => () => Preferences.Set(key, value),
                "bool" => () => Preferences.Set(key, bool.Parse(value)),
                "int" => () => Preferences.Set(key, int.Parse(value, inv)),
                "long" => () => Preferences.Set(key, long.Parse(value, inv)),
                "double" => () => Preferences.Set(key, double.Parse(value, inv)),
                _ => throw new ArgumentException($"unknown preference type '{type}' (bool, int, long, double)"),
            };
            set();
        }

        // What Android's platform does when a page is on screen: the page is ready, so its queued alerts are sent.
        private static void ShowPages()
        {
            if (Application.Current == null) return;
            foreach (var page in ScreenReader.Pages().ToList())
                if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
        }

        // Runs on the UI thread (where everything that touches Xamarin.Forms must run) and waits for it.
        public T Invoke<T>(Func<T> func) => Ui.Invoke(func);
        public void Invoke(Action action) => Ui.Invoke(action);

        // Waits until the UI thread is quiet and no command is still running (or the app waits for an answer).
        public void Settle(TimeSpan max)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed < max; Thread.Sleep(20))
                if (clock.ElapsedMilliseconds > 30 && Ui.IsQuiet(TimeSpan.FromMilliseconds(100)) && (Ui.Operations <= 0 || HasQuestion)) return;
        }

        // Carries out one command and returns the screen after it.
        public string Run(string command)
        {
            command = (command ?? "").Trim();
            var space = command.IndexOf(' ');
            var verb = (space < 0 ? command : command.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            string error = null;
            try
            {
                if (verb == "wait" && double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                else if (verb == "wait")
                    return WaitFor(rest, TimeSpan.FromSeconds(30));
                else if (verb != "" && verb != "screen")
                {
                    Ui.Invoke(() => Execute(verb, rest));
                    Settle(_options.Settle);
                }
            }
            catch (Exception ex)
            {
                error = "error: " + (ex is AggregateException a ? a.InnerException : ex).Message;
            }
            return (error == null ? "" : error + Environment.NewLine) + Screen();
        }

        private void Execute(string verb, string rest)
        {
            switch (verb)
            {
                case "tap": (Item(rest, out _).Tap ?? throw new InvalidOperationException("it cannot be tapped"))(); break;
                case "type": (Item(rest, out var text).Type ?? throw new InvalidOperationException("it takes no text"))(text); break;
                case "enter": (Item(rest, out _).Enter ?? throw new InvalidOperationException("it takes no text"))(); break;
                case "toggle": (Item(rest, out _).Toggle ?? throw new InvalidOperationException("it cannot be toggled"))(); break;
                case "pick": (Item(rest, out var value).Pick ?? throw new InvalidOperationException("it has nothing to pick"))(value); break;
                case "answer": Answer(rest); break;
                case "back": Back(); break;
                case "menu":
                    var main = Application.Current?.MainPage;
                    var flyout = main == null ? null : ScreenReader.Chain(main).OfType<FlyoutPage>().FirstOrDefault();
                    if (flyout != null) flyout.IsPresented = !flyout.IsPresented;
                    else throw new InvalidOperationException("this screen has no side menu");
                    break;
                default:
                    throw new InvalidOperationException($"unknown command '{verb}' (tap N, type N text, enter N, toggle N, pick N item, answer text, back, menu, wait, quit)");
            }
        }

        private ScreenItem Item(string args, out string rest)
        {
            var space = args.IndexOf(' ');
            var number = space < 0 ? args : args.Substring(0, space);
            rest = space < 0 ? "" : args.Substring(space + 1);
            if (!int.TryParse(number, out var n) || n < 1 || n > _items.Count)
                throw new ArgumentException($"no element [{number}] on the screen");
            var item = _items[n - 1];
            if (item.Element is VisualElement ve && !ve.IsEnabled) throw new InvalidOperationException($"[{n}] is disabled");
            return item;
        }

        private void Back()
        {
            _activity.OnBackPressed();
            if (_activity.IsFinishing) Notice("[back] the activity finished: the app is closed");
        }

        // The screen now; notices that came since the last screen are listed first, once.
        public string Screen() => Render(true);

        // The screen if it changed (or a notice came) since it was last shown, else null.
        public string Refresh()
        {
            lock (_gate)
                if (_notices.Count > 0) return Render(true);
            return Render(false) == _lastBody ? null : Render(true);
        }

        private string Render(bool consume)
        {
            List<string> notices;
            lock (_gate)
            {
                notices = _notices.ToList();
                if (consume) _notices.Clear();
            }
            var body = Ui.Invoke(() =>
            {
                var screen = new ScreenReader();
                screen.Render(_loading == null ? Array.Empty<string>() : new[] { _loading });
                _items = screen.Items;
                return screen.Text;
            });
            lock (_gate)
                body += string.Concat(_questions.Select(q => q.Text + Environment.NewLine));
            if (consume) _lastBody = body;
            return string.Concat(notices.Select(n => n + Environment.NewLine)) + body;
        }

        // Waits until the screen shows the text; gives the screen then.
        public string WaitFor(string text, TimeSpan? timeout = null)
        {
            for (var clock = Stopwatch.StartNew(); ; Thread.Sleep(50))
            {
                var screen = Render(false);
                if (screen.Contains(text, StringComparison.OrdinalIgnoreCase)) return Render(true);
                if (clock.Elapsed > (timeout ?? TimeSpan.FromSeconds(30))) throw new TimeoutException($"the screen did not show '{text}':{Environment.NewLine}{screen}");
            }
        }

        private void Notice(string line)
        {
            lock (_gate) { _notices.Add(line); _log.Add(line); }
            Changed?.Invoke();
        }

        private void OnDialog(string line)
        {
            if (!line.StartsWith("[loading]", StringComparison.Ordinal)) { Notice(line); return; }
            _loading = line == "[loading] hidden" ? null : line;
            lock (_gate) _log.Add(line);
            Changed?.Invoke();
        }

        private Task<string> Ask(string text)
        {
            var done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            AddQuestion(text, done.TrySetResult);
            return done.Task;
        }

        private void AddQuestion(string text, Func<string, bool> answer)
        {
            lock (_gate) { _questions.Add((text, answer)); _log.Add(text); }
            Changed?.Invoke();
        }

        private void Answer(string text)
        {
            (string Text, Func<string, bool> Answer) question;
            lock (_gate) question = _questions.LastOrDefault();
            // The newest question is answered first.
            if (question.Text == null) throw new InvalidOperationException("nothing is waiting for an answer");
            if (!question.Answer(text)) throw new ArgumentException($"'{text}' does not answer: {question.Text}");
            lock (_gate) _questions.Remove(question);
        }

        private static bool Is(string answer, string choice) => choice != null && string.Equals(answer.Trim(), choice.Trim(), StringComparison.OrdinalIgnoreCase);
        private void OnAlert(AlertArguments a) =>
            AddQuestion($"? alert: {Join(a.Title, a.Message)} -- answer: {Join(a.Accept, a.Cancel, " / ")}", answer =>
            {
                if (Is(answer, a.Accept)) a.SetResult(true);
                else if (Is(answer, a.Cancel) || a.Accept == null) a.SetResult(false);
                else return false;
                return true;
            });

        private void OnActionSheet(ActionSheetArguments a)
        {
            var buttons = (a.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
            var choices = buttons.Select((b, i) => $"{i + 1}) {b}").Concat(new[] { a.Destruction, a.Cancel }.Where(b => b != null));
            AddQuestion($"? choose: {a.Title} -- answer: {string.Join(" / ", choices)}", answer =>
            {
                var pick = buttons.Concat(new[] { a.Destruction, a.Cancel }).FirstOrDefault(b => Is(answer, b));
                if (pick == null && int.TryParse(answer, out var n) && n >= 1 && n <= buttons.Count) pick = buttons[n - 1];
                if (pick == null) return false;
                a.SetResult(pick);
                return true;
            });
        }

        private void OnPrompt(PromptArguments a) =>
            AddQuestion($"? prompt: {Join(a.Title, a.Message)} <{a.Placeholder}> -- answer: the text, or {a.Cancel ?? "an empty answer"} to cancel", answer =>
            {
                a.SetResult(answer.Length == 0 || Is(answer, a.Cancel) ? null : answer);
                return true;
            });

        private static string Join(string a, string b, string separator = ": ") => string.IsNullOrEmpty(a) ? b ?? "" : string.IsNullOrEmpty(b) ? a : a + separator + b;
        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            UserDialogs.Shown -= OnDialog;
            HostScreen.Show = _oldShow;
            HostScreen.Ask = _oldAsk;
            Console.SetIn(_oldIn);
            Ui.Stop();
        }

        // Standard input as the app sees it: each line read is the next answer typed at the screen.
        private sealed class AnswerReader : TextReader
        {
            private readonly Phone _phone;
            public AnswerReader(Phone phone) => _phone = phone;
            public override string ReadLine() => _phone.Ask("? input: type the text (QR scan); an empty answer cancels").GetAwaiter().GetResult();
            public override int Peek() => -1;
            public override int Read() => -1;
        }
    }
}
