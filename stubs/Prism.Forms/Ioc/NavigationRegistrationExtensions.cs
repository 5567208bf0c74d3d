// Stand-in for Prism.Forms (not served here): RegisterForNavigation, naming pages for URIs and pairing them with view models.
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null)
        {
            var viewType = typeof(TView);
            name = string.IsNullOrEmpty(name) ? viewType.Name : name;
            containerRegistry.Register(typeof(object), viewType, name);
            PageNavigationRegistry.Register(name, viewType);
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null)
        {
            ViewModelLocationProvider.Register(typeof(TView), typeof(TViewModel));
            containerRegistry.RegisterForNavigation<TView>(name);
        }
    }
}
