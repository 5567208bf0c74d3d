/*
 * Attached bindable properties let XAML or code mark a view for a switch-coloring routing effect
 * and store the two colors that effect can read. The On property comes from BaseOptions
 * parameterized with the nested SwitchColorEffect, so any effect BaseOptions works with is the one
 * routed to "ControllerApp.SwitchColorPlatformEffect". TrueColor and FalseColor are plain stored
 * values with no change callback, so setting them triggers nothing here and only matters to code
 * that reads them through the getters.
 */
using System.Linq;
using Xamarin.Forms;
using XamBasePacket.Effects;

namespace ControllerApp.Effects
{
    /// <summary>
    /// Опции чтоб работал SwitchColorPlatformEffect
    /// </summary>
    public static class SwitchColorOptions
    {
        /// <summary>
        /// Reused from BaseOptions rather than created here; SetOn and GetOn only wrap it.
        /// </summary>
        public static readonly BindableProperty OnProperty = BaseOptions<SwitchColorEffect>.OnProperty;

        public static void SetOn(BindableObject view, bool value)
        {
            view.SetValue(OnProperty, value);
        }

        public static bool GetOn(BindableObject view)
        {
            // The unboxing cast expects the stored value to be a bool and throws otherwise.
            return (bool)view.GetValue(OnProperty);
        }

        private static void OnOffChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
            {
                return;
            }

            if ((bool)newValue)
            {
                view.Effects.Add(new SwitchColorEffect());
            }
            else
            {
                var toRemove = view.Effects.FirstOrDefault(e => e is SwitchColorEffect);
                if (toRemove != null)
                {
                    view.Effects.Remove(toRemove);
                }
            }
        }

        /// <summary>
        /// Defaults to Color.Default, and with no change callback a new value is only seen the next
        /// time something reads it.
        /// </summary>
        public static readonly BindableProperty TrueColorProperty =
            BindableProperty.CreateAttached(
            propertyName: "TrueColor",
            returnType: typeof(Color),
            declaringType: typeof(SwitchColorOptions),
            defaultValue: Color.Default,
            propertyChanged: null);

        public static void SetTrueColor(BindableObject view, Color value)
        {
            view.SetValue(TrueColorProperty, value);
        }

        public static Color GetTrueColor(BindableObject view)
        {
            return (Color)view.GetValue(TrueColorProperty);
        }

        /// <summary>
        /// Defaults to Color.White, unlike TrueColor, so an unset false state still gets a concrete
        /// color.
        /// </summary>
        public static readonly BindableProperty FalseColorProperty =
            BindableProperty.CreateAttached(
            propertyName: "FalseColor",
            returnType: typeof(Color),
            declaringType: typeof(SwitchColorOptions),
            defaultValue: Color.White,
            propertyChanged: null);

        public static void SetFalseColor(BindableObject view, Color value)
        {
            view.SetValue(FalseColorProperty, value);
        }

        public static Color GetFalseColor(BindableObject view)
        {
            return (Color)view.GetValue(FalseColorProperty);
        }

        /// <summary>
        /// The string passed to the base must equal the platform effect's resolution group name and
        /// export name joined by a dot, or Xamarin.Forms resolves no platform effect for it.
        /// </summary>
        private class SwitchColorEffect : RoutingEffect
        {
            public SwitchColorEffect() : base("ControllerApp.SwitchColorPlatformEffect")
            {
            }
        }
    }
}
