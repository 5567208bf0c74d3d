/*
 * Android entry activity that boots the cross-platform app: App Center starts first, the Forms
 * activity is created, then the Serilog logger and third-party plugins are set up before the
 * Prism-based App is loaded. Android-specific services reach the shared code through
 * AndroidInitializer, which Prism calls to fill its container. The activity also forwards
 * permission results and back presses to plugins and pins the font scale of its context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Plugin.CurrentActivity;
using System;
using Xamarin.Forms.Platform.Android;
using XamEffects.Droid;
using Xamarin.Essentials;
using ControllerApp.Interfaces;
using ControllerApp.Droid.Services;
using Prism;
using Prism.Ioc;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using ControllerSubModule.Logger;
using Serilog;
using Serilog.Events;
using ControllerApp.Constants;
using ColorPicker.Droid;

namespace ControllerApp.Droid
{
    [Activity(Label = "EVVIREN Lite", Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Runs before base.OnCreate, so analytics and crash reporting are active while the
            // Forms activity itself is set up.
            InitAppCenter();

            // These layouts must be set before base.OnCreate, which inflates the tab bar and
            // toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            CreateLogger();
            InitPlugins(savedInstanceState);

            // The lambda hands the initializer this activity as its Context.
            LoadApplication(new App(new AndroidInitializer(() =>
            {
                return this;
            })));
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials needs the result to complete its pending permission requests.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        public override void OnBackPressed()
        {
            // Open popups get the back press first, and the callback runs the default back
            // handling.
            Rg.Plugins.Popup.Popup.SendBackPressed(() => base.OnBackPressed());
        }
        protected override void AttachBaseContext(Context @base)
        {
            // Keep the default font scale
            if (@base?.Resources?.Configuration?.FontScale != 1)
            {
                var overrideConfiguration = new Android.Content.Res.Configuration(@base.Resources.Configuration);
                overrideConfiguration.FontScale = 1;
                var context = @base.CreateConfigurationContext(overrideConfiguration);
                base.AttachBaseContext(context);
                return;
            }

            base.AttachBaseContext(@base);
        }
        private void CreateLogger()
        {
            // Every level from Verbose goes to the Android log, while only Error and above go to
            // App Center crash reports.
            var logger = LoggerProvider.GetLoggerConfiguration(Constants.Constants.AppEnvironment.ToString())
                            .Enrich.WithProperty("Platform", "Android")
                            .WriteTo.AndroidLog(LogEventLevel.Verbose, "[{Level}] {Message:l}{NewLine:l}{Exception:l}")
                            .WriteTo.AppCenterCrashes(Constants.Constants.AppCenterOptions.AndroidKey,LogEventLevel.Error,null,null)
                            .CreateLogger();

            // Setting the global logger makes static Serilog.Log calls anywhere in the app use
            // this configuration.
            Serilog.Log.Logger = logger;
            logger.AttachTraceLogToCrashReport();
            Serilog.Log.Information("CreateLogger");
        }
        private void InitPlugins(Bundle savedInstanceState)
        {
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            // Must follow the FFImageLoading init it overrides.
            Renderers.FFImage_CachedImageRenderer.OverrideDefaultFastRenderer();
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Acr.UserDialogs.UserDialogs.Init(() =>
            {
                return this;
            });
            XamEffects.Droid.Effects.Init();
            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            SQLitePCL.Batteries_V2.Init();
        }
        private void InitAppCenter()
        {
            AppCenter.Start(ControllerApp.Constants.Constants.AppCenterOptions.AndroidKey, typeof(Analytics), typeof(Crashes));
        }
        private class AndroidInitializer : IPlatformInitializer
        {
            /// <summary>
            /// Kept as a factory, so the context is read only when RegisterTypes runs.
            /// </summary>
            private readonly Func<Context> _context;
            public AndroidInitializer(Func<Context> context)
            {
                _context = context;
            }
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
                // Transient registrations give a new object on each resolve, the singleton shares
                // one IWifiService, and the color picker service is built once here with the
                // activity.
                containerRegistry.Register<ICustomShareFile, FixedShareFileImplementation>();
                containerRegistry.RegisterSingleton<IWifiService, WiFiServiceV2>();
                containerRegistry.RegisterInstance<IColorPickerService>(new ColorPickerService(_context()));
                containerRegistry.Register<IBarcodeScannerProvider,BarcodeScannerProvider>();
            }
        }
    }
}
