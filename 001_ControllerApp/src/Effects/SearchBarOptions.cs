/*
 * Declares attached bindable properties for search bars: bar style, search-bar style and bar tint
 * color, plus an on/off flag. Two nested enums give the styles their values. A private routing
 * effect names the platform search-bar effect. Values are stored on the view through typed Get/Set
 * pairs. Setting them only records them on the view.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class SearchBarOptions
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<SearchBarEffect>.OnProperty;

        /// <summary>
        /// The default is passed as null instead of an enum member. The getter unboxes the stored
        /// value as BarStyle.
        /// </summary>
        public static readonly BindableProperty BarStyleProperty = BindableProperty.CreateAttached(
            "BarStyle",
            typeof(BarStyle),
            typeof(SearchBarOptions),
            null);

        public static readonly BindableProperty SearchBarStyleProperty = BindableProperty.CreateAttached(
            "SearchBarStyle",
            typeof(SearchBarStyle),
            typeof(SearchBarOptions),
            null);

        /// <summary>
        /// Registered with a null default instead of a Color value. Reads go through the Color cast
        /// in the getter.
        /// </summary>
        public static readonly BindableProperty BarTintColorProperty = BindableProperty.CreateAttached(
            "BarTintColor",
            typeof(Color),
            typeof(SearchBarOptions),
            null);

        /// <summary>
        /// Default takes 0 implicitly. The other members have explicit numbers so that two names
        /// can share one.
        /// </summary>
        public enum BarStyle
        {
            Default,

            /// <summary>
            /// Black and BlackOpaque are both 1. A value read back as 1 can't tell which of the two
            /// names was set.
            /// </summary>
            Black = 1,

            /// <summary>
            /// Equivalent to <see cref="Black"/>.
            /// </summary>
            BlackOpaque = 1,

            /// <summary>
            /// Given 2 explicitly, one past the shared value.
            /// </summary>
            BlackTranslucent = 2,
        }

        /// <summary>
        /// Members number themselves in order: Default is 0, Prominent is 1 and Minimal is 2.
        /// </summary>
        public enum SearchBarStyle
        {
            Default,
            Prominent,
            Minimal,
        }

        /// <summary>
        /// Private effect. Its id string must match the id of the exported platform search-bar
        /// effect.
        /// </summary>
        private class SearchBarEffect : RoutingEffect
        {
            public SearchBarEffect()
                : base("ControllerApp.SearchBarPlatformEffect")
            {
            }
        }

        public static void SetOn(BindableObject view, bool value)
        {
            view.SetValue(OnProperty, value);
        }

        public static bool GetOn(BindableObject view)
        {
            return (bool)view.GetValue(OnProperty);
        }

        public static void SetBarStyle(BindableObject view, BarStyle value)
        {
            view.SetValue(BarStyleProperty, value);
        }

        public static BarStyle GetBarStyle(BindableObject view)
        {
            return (BarStyle)view.GetValue(BarStyleProperty);
        }

        public static void SetSearchBarStyle(BindableObject view, SearchBarStyle value)
        {
            view.SetValue(SearchBarStyleProperty, value);
        }

        public static SearchBarStyle GetSearchBarStyle(BindableObject view)
        {
            return (SearchBarStyle)view.GetValue(SearchBarStyleProperty);
        }

        public static void SetBarTintColor(BindableObject view, Color value)
        {
            view.SetValue(BarTintColorProperty, value);
        }

        public static Color GetBarTintColor(BindableObject view)
        {
            return (Color)view.GetValue(BarTintColorProperty);
        }
    }
}
