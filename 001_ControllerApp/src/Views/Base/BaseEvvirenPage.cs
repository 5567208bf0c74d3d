/*
 * Base content page that keeps an injected logger for subclasses and copies the page's iOS
 * safe-area insets into the app-wide resources whenever they change.
 */
using Serilog;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;

namespace ControllerApp.Views.Base
{
    public class BaseEvvirenPage : ContentPage
    {
        protected ILogger Logger;

        public Thickness SafeArea { get; set; }

        public BaseEvvirenPage(ILogger logger)
        {
            this.Logger = logger;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "SafeAreaInsets")
            {
                var safeAreaInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.GetSafeAreaInsets(this);
                if (SafeArea != safeAreaInsets)
                {
                    // The cached SafeArea check means the "SafeAreaInsetsGlobal" resource is
                    // rewritten only when the insets actually differ.
                    Application.Current.Resources["SafeAreaInsetsGlobal"] = SafeArea = safeAreaInsets;
                }
            }
        }
    }
}
