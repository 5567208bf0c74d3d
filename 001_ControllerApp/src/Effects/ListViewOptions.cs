/*
 * Adds a bindable on/off flag and a nested-scrolling option for list views. It also holds a
 * routing effect that names the platform list-view effect. The flag comes from the shared generic
 * helper over the private effect type. A private handler mirrors the flag by adding the effect to,
 * or removing it from, the view's Effects list. The nested-scrolling value is stored per view
 * through its Get/Set pair.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class ListViewOptions
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<ListViewOptionsEffect>.OnProperty;

        /// <summary>
        /// Defaults to false, so nested scrolling is off until a view sets it.
        /// </summary>
        public static readonly BindableProperty NestedScrollingProperty = BindableProperty.CreateAttached(
            "NestedScrolling",
            typeof(bool),
            typeof(ListViewOptions),
            false);

        private class ListViewOptionsEffect : RoutingEffect
        {
            public ListViewOptionsEffect()
                : base("ControllerApp.ListViewOptionsPlatformEffect")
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

        /// <summary>
        /// Non-View bindables return early. The new value is treated as a bool that chooses between
        /// add and remove.
        /// </summary>
        private static void OnOffChanged(BindableObject bindable, object oldValue, object newValue)
        {
            View view = bindable as View;
            if (view == null)
                return;

            // A true value always appends a new instance, so two true changes in a row leave two
            // effects attached.
            if ((bool)newValue)
                view.Effects.Add(new ListViewOptionsEffect());
            else
            {
                // FirstOrDefault picks the first effect of this type. When none is present, match
                // is null and nothing is removed.
                var match = view.Effects.FirstOrDefault(e => e is ListViewOptionsEffect);
                if (match != null)
                    view.Effects.Remove(match);
            }
        }

        public static void SetNestedScrolling(BindableObject view, bool value)
        {
            view.SetValue(NestedScrollingProperty, value);
        }

        public static bool GetNestedScrolling(BindableObject view)
        {
            return (bool)view.GetValue(NestedScrollingProperty);
        }
    }
}
