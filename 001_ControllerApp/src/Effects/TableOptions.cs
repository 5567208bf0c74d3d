/*
 * Attached bindable properties let a view opt into a table routing effect and carry the separator
 * color that effect can read. The On property is taken from BaseOptions parameterized with the
 * nested TableOptionsEffect, which routes to "ControllerApp.TableOptionsPlatformEffect".
 * SeparatorColor only stores a value, with no change callback of its own.
 */
using System.Linq;
using Xamarin.Forms;
using XamBasePacket.Effects;

namespace ControllerApp.Effects
{
    /// <summary>
    /// Опции в таблице из-за чего работает TableOptionsPlatformEffect
    /// </summary>
    public static class TableOptions
    {
        /// <summary>
        /// Comes from BaseOptions; SetOn and GetOn only wrap it.
        /// </summary>
        public static readonly BindableProperty OnProperty = BaseOptions<TableOptionsEffect>.OnProperty;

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
                view.Effects.Add(new TableOptionsEffect());
            }
            else
            {
                var toRemove = view.Effects.FirstOrDefault(e => e is TableOptionsEffect);
                if (toRemove != null)
                {
                    view.Effects.Remove(toRemove);
                }
            }
        }

        /// <summary>
        /// Defaults to new Color() instead of a named color, and no change callback is registered.
        /// </summary>
        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "SeparatorColor",
                returnType: typeof(Color),
                declaringType: typeof(TableOptions),
                defaultValue: new Color());

        public static void SetSeparatorColor(BindableObject view, Color value)
        {
            view.SetValue(SeparatorColorProperty, value);
        }

        public static Color GetSeparatorColor(BindableObject view)
        {
            return (Color)view.GetValue(SeparatorColorProperty);
        }

        private class TableOptionsEffect : RoutingEffect
        {
            /// <summary>
            /// This name has to match the platform effect's group and export names joined by a dot
            /// for the effect to resolve.
            /// </summary>
            public TableOptionsEffect() : base("ControllerApp.TableOptionsPlatformEffect")
            {
            }
        }
    }
}
