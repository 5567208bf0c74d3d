/*
 * Defines navigation parameter keys and builds the Prism parameter sets that popups and pages
 * exchange. A result goes under a per-popup key, and the payload always goes under PopupValue.
 */
using Prism.Navigation;

namespace ControllerApp.Helpers
{
    public static class PopupKeys
    {
        /// <summary>
        /// Each key is a string equal to its own name through nameof, so IgnoreKey is "IgnoreKey".
        /// </summary>
        public const string PopupValue = nameof(PopupValue);

        public const string SimpleAddEditParamKey = nameof(SimpleAddEditParamKey);

        public const string InfoActionKey = nameof(InfoActionKey);

        public const string IgnoreKey = nameof(IgnoreKey);

        /// <summary>
        /// The string result is stored under SimpleAddEditParamKey and the payload under
        /// PopupValue.
        /// </summary>
        public static INavigationParameters SimpleAddEditParameters(string result, object value)
        {
            var parameters = new NavigationParameters();
            parameters.Add(SimpleAddEditParamKey, result);
            parameters.Add(PopupValue, value);
            return parameters;
        }

        /// <summary>
        /// The result here is a bool under InfoActionKey, with the payload under PopupValue.
        /// </summary>
        public static INavigationParameters InfoPopupParameters(bool result, object value)
        {
            var parameters = new NavigationParameters();
            parameters.Add(InfoActionKey, result);
            parameters.Add(PopupValue, value);
            return parameters;
        }

        /// <summary>
        /// Builds a new parameter set that holds only the ignore marker, with the key name as its
        /// value.
        /// </summary>
        public static INavigationParameters IgnoreOnNavigating()
        {
            var parameters = new NavigationParameters();
            parameters.Add(IgnoreKey, IgnoreKey);
            return parameters;
        }

        /// <summary>
        /// Adds the ignore marker to the caller's own parameter set and returns that same instance,
        /// so calls can be chained.
        /// </summary>
        public static INavigationParameters IgnoreOnNavigating(this INavigationParameters parameters)
        {
            parameters.Add(IgnoreKey, IgnoreKey);
            return parameters;
        }
    }
}
