/*
 * Lets a view switch a platform borderless effect on and off through a bindable flag. The flag
 * property comes from a shared generic helper keyed on the nested effect type. The private handler
 * adds or removes that effect from the view's Effects list as the flag changes.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class Borderless
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<BorderlessEffect>.OnProperty;

        /// <summary>
        /// Private, so callers can't add it directly. The base constructor passes the id that
        /// Xamarin.Forms uses to find the registered platform effect.
        /// </summary>
        private class BorderlessEffect : RoutingEffect
        {
            public BorderlessEffect()
                : base("ControllerApp.BorderlessPlatformEffect")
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
        /// Bindables that are not a View are ignored. When the new value is true, a fresh effect
        /// instance is appended on every call.
        /// </summary>
        private static void OnOffChanged(BindableObject bindable, object oldValue, object newValue)
        {
            View view = bindable as View;
            if (view == null)
                return;

            if ((bool)newValue)
                view.Effects.Add(new BorderlessEffect());
            else
            {
                // Only the first matching instance is removed. A view that has no such effect is
                // left unchanged.
                var match = view.Effects.FirstOrDefault(e => e is BorderlessEffect);
                if (match != null)
                    view.Effects.Remove(match);
            }
        }
    }
}
