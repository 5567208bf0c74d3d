// Stand-in for Xamarin.Forms.Platform.Android (not served here): Forms.Init gives Xamarin.Forms a headless Android platform (UI thread, timers, named sizes, system styles, the screen's size) and registers the exported renderers and effects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using AContext = global::Android.Content.Context;
using ABundle = global::Android.OS.Bundle;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool _registered;

        public static bool IsInitialized { get; private set; }

        public static AContext Context { get; private set; }

        // Called on the UI thread: its SynchronizationContext becomes Xamarin.Forms' main thread.
        public static void Init(AContext activity, ABundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices(activity, SynchronizationContext.Current);
            Device.Info = new Platform.Android.AndroidDeviceInfo();
            // Always Phone here, whatever the host's screen; Forms on Android picks Tablet when
            // the smallest screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            if (!_registered)
            {
                // Only ExportRenderer attributes are scanned below, so handlers exported with
                // ExportCell or ExportImageSourceHandler are not registered, unlike Forms on
                // Android.
                _registered = true;
                DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
                // Renderers from [assembly: ExportRenderer], effects from [assembly: ResolutionGroupName] + [ExportEffect].
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
                // Xamarin.Forms resolves ResourceDictionary Source through "pack:///path" URIs; on
                // .NET, System.IO.Packaging (the XLSX export) would register "pack" with a parser
                // that refuses the empty host, so it is registered first, empty host allowed.
                if (!UriParser.IsKnownScheme("pack"))
                    UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority | GenericUriParserOptions.AllowEmptyAuthority), "pack", -1);
            }
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HashSet<Timer> LiveTimers = new HashSet<Timer>();
        private readonly AContext _context;
        private readonly SynchronizationContext _ui;
        private readonly int _uiThreadId;

        public AndroidPlatformServices(AContext context, SynchronizationContext ui)
        {
            _context = context;
            _ui = ui;
            _uiThreadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// The UI thread is whichever thread called Init; with no SynchronizationContext, no invoke
        /// is ever required, whereas Forms on Android checks the main looper.
        /// </summary>
        public bool IsInvokeRequired => _ui != null && Environment.CurrentManagedThreadId != _uiThreadId;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here; Forms on Android reports Dark when the system is in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        // Posted to the UI thread; with no UI thread (no SynchronizationContext at Init) it runs at once.
        public void BeginInvokeOnMainThread(Action action)
        {
            if (_ui == null)
                action();
            else
                _ui.Post(_ => action(), null);
        }

        public Ticker CreateTicker() => new UiTicker(this);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        // Android's sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default:
                    if (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType))
                        return 18;
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var response = await client.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            // A failed status throws here, whereas Forms on Android logs a warning and returns
            // null.
            response.EnsureSuccessStatusCode();
            var memory = new MemoryStream();
            await response.Content.CopyToAsync(memory, cancellationToken).ConfigureAwait(false);
            memory.Position = 0;
            return memory;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

        // The phone would open a browser; here the address is shown on the error stream (the screen owns stdout).
        public void OpenUriAction(Uri uri) => Console.Error.WriteLine("[open] " + uri);

        // The callback runs on the UI thread every interval until it returns false.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                bool again;
                try
                {
                    again = callback();
                }
                catch
                {
                    again = false;
                    Stop(timer);
                    throw;
                }
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else Stop(timer);
            }), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (LiveTimers) LiveTimers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        private static void Stop(Timer timer)
        {
            lock (LiveTimers) LiveTimers.Remove(timer);
            timer.Dispose();
        }

        public void QuitApplication() => (_context as global::Android.App.Activity)?.Finish();

        // No native views measure text here: a line of text at about half an em a character.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Forms on Android measures the native view; here a 10-character Label at size 14 asks
            // for 77 by 40 (10 × 14 × 0.55, and 19.6 raised to 40), within the constraints.
            string text;
            double fontSize;
            switch (view)
            {
                case Label l: text = l.Text; fontSize = l.FontSize; break;
                case Button b: text = b.Text; fontSize = b.FontSize; break;
                case Entry e: text = string.IsNullOrEmpty(e.Text) ? e.Placeholder : e.Text; fontSize = e.FontSize; break;
                default: text = null; fontSize = 14; break;
            }
            var width = Math.Max(40, (text?.Length ?? 0) * fontSize * 0.55);
            var height = Math.Max(40, fontSize * 1.4);
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint)));
        }

        private sealed class UiTicker : Ticker
        {
            private readonly AndroidPlatformServices _services;
            private Timer _timer;

            public UiTicker(AndroidPlatformServices services)
            {
                _services = services;
            }

            protected override void EnableTimer()
            {
                _timer = new Timer(_ => _services.BeginInvokeOnMainThread(() => SendSignals(-1)), null, 16, 16);
            }

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        // Application.Properties and other app files under the app's data folder.
        private sealed class AppStorage : IIsolatedStorageFile
        {
            private static string Root => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

            private static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path)
            {
                Directory.CreateDirectory(Full(path));
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    // A phone screen of 1080 x 1920 pixels at density 2.625.
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private const double Density = 2.625;

        /// <summary>
        /// Fixed whatever the host's display, whereas Forms on Android reads the real display
        /// metrics; the scaled size is 1080 / 2.625 ≈ 411.4 by 1920 / 2.625 ≈ 731.4.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(1080 / Density, 1920 / Density);

        public override double ScalingFactor => Density;
    }

    // The device styles (Device.Styles keys) that XAML can name with DynamicResource.
    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // Fixed sizes here; Forms on Android builds these styles from the activity theme's
            // text appearances.
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = LabelStyle(24, FontAttributes.Bold);
            resources[Device.Styles.SubtitleStyleKey] = LabelStyle(16, FontAttributes.None);
            resources[Device.Styles.BodyStyleKey] = LabelStyle(16, FontAttributes.None);
            resources[Device.Styles.ListItemTextStyleKey] = LabelStyle(16, FontAttributes.None);
            resources[Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14, FontAttributes.None);
            resources[Device.Styles.CaptionStyleKey] = LabelStyle(12, FontAttributes.None);
            return resources;
        }

        private static Style LabelStyle(double fontSize, FontAttributes attributes) => new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = fontSize },
                new Setter { Property = Label.FontAttributesProperty, Value = attributes }
            }
        };
    }
}
