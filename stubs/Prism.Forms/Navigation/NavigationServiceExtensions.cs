// Stand-in for Prism.Forms (not served here): tuple-parameter shortcuts for NavigateAsync/GoBackAsync.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, params (string Key, object Value)[] parameters)
            => navigationService.NavigateAsync(name, ToParameters(parameters));

        public static Task<INavigationResult> GoBackAsync(this INavigationService navigationService, params (string Key, object Value)[] parameters)
            => navigationService.GoBackAsync(ToParameters(parameters));

        private static INavigationParameters ToParameters((string Key, object Value)[] parameters)
        {
            var result = new NavigationParameters();
            foreach (var (key, value) in parameters) result.Add(key, value);
            return result;
        }
    }
}
