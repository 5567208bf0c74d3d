/*
 * Attaches an on/off flag and a disable-insets option to scroll views. It also holds a routing
 * effect whose id names the platform scroll-view effect. Values are stored on each view through
 * the static Get/Set pairs.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class ScrollViewOptions
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<ScrollViewOptionsEffect>.OnProperty;

        /// <summary>
        /// Defaults to false, so insets are left in place unless a view sets it to true.
        /// </summary>
        public static readonly BindableProperty DisableInsetsProperty = BindableProperty.CreateAttached(
            "DisableInsets",
            typeof(bool),
            typeof(ScrollViewOptions),
            false);

        private class ScrollViewOptionsEffect : RoutingEffect
        {
            /// <summary>
            /// The id string leaves out "Options" from the class name. It must still match the
            /// exported platform effect's id exactly.
            /// </summary>
            public ScrollViewOptionsEffect()
                : base("ControllerApp.ScrollViewPlatformEffect")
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

        public static void SetDisableInsets(BindableObject view, bool value)
        {
            view.SetValue(DisableInsetsProperty, value);
        }

        public static bool GetDisableInsets(BindableObject view)
        {
            return (bool)view.GetValue(DisableInsetsProperty);
        }
    }
}
