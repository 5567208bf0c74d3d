// Stand-in for Prism.Plugin.Popups (not served here): turns on navigation to Rg PopupPages through the popup stack.
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;

namespace Prism.Plugin.Popups
{
    public static class PopupNavigationServiceExtensions
    {
        public static IContainerRegistry RegisterPopupNavigationService(this IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IPopupNavigation>(PopupNavigation.Instance);
            PageNavigationRegistry.PopupsEnabled = true;
            return containerRegistry;
        }
    }
}
