// Stand-in for Xamarin.Forms.Platform.Android (not served here): the activity that hosts a Forms application: loads it, starts it, and routes the back button through its pages.
using System;
using System.Linq;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application _application;
        private bool _started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        // Makes the application current and shows its pages (renderers and effects on stand-in native views).
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication");
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Platform.Attach(application, this);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null || _started) return;
            _started = true;
            _application.SendStart();
        }

        // The top modal page (closed when it does not handle it) or the main page gets the back button first;
        // when no page handles it the activity finishes.
        public override void OnBackPressed()
        {
            var mainPage = _application?.MainPage;
            var modal = mainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    _ = mainPage.Navigation.PopModalAsync();
                return;
            }
            if (mainPage != null && mainPage.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}
