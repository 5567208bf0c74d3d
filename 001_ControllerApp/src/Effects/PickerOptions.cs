/*
 * Declares attached bindable properties that style a picker's title color, title alignment and
 * padding, plus an on/off flag. It also holds a private routing effect that names the platform
 * picker effect. Each value is kept on the view and read back through a typed Get/Set pair
 * matching the registered name. The setters only store values. Nothing shown here adds the effect
 * to a view.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class PickerOptions
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<PickerOptionsEffect>.OnProperty;

        /// <summary>
        /// Defaults to default(Color), the struct's zero value.
        /// </summary>
        public static readonly BindableProperty TitleColorProperty = BindableProperty.CreateAttached(
            "TitleColor",
            typeof(Color),
            typeof(PickerOptions),
            default(Color));

        /// <summary>
        /// Defaults to TextAlignment.Start, so an unset picker reports its title as start-aligned.
        /// </summary>
        public static readonly BindableProperty TitleHorizontalAlignmentProperty = BindableProperty.CreateAttached(
            "TitleHorizontalAlignment",
            typeof(TextAlignment),
            typeof(PickerOptions),
            TextAlignment.Start);

        /// <summary>
        /// default(Thickness) gives zero on all four sides, the same as new Thickness().
        /// </summary>
        public static readonly BindableProperty PaddingProperty = BindableProperty.CreateAttached(
            "Padding",
            typeof(Thickness),
            typeof(PickerOptions),
            default(Thickness));

        /// <summary>
        /// Private effect. The id in its base call must match the exported platform effect's id.
        /// </summary>
        private class PickerOptionsEffect : RoutingEffect
        {
            public PickerOptionsEffect()
                : base("ControllerApp.PickerOptionsPlatformEffect")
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

        public static void SetTitleColor(BindableObject view, Color value)
        {
            view.SetValue(TitleColorProperty, value);
        }

        public static Color GetTitleColor(BindableObject view)
        {
            return (Color)view.GetValue(TitleColorProperty);
        }

        public static void SetTitleHorizontalAlignment(BindableObject view, TextAlignment value)
        {
            view.SetValue(TitleHorizontalAlignmentProperty, value);
        }

        public static TextAlignment GetTitleHorizontalAlignment(BindableObject view)
        {
            // Unboxes the stored TextAlignment, or Start when the view never set one.
            return (TextAlignment)view.GetValue(TitleHorizontalAlignmentProperty);
        }

        public static void SetPadding(BindableObject view, Thickness value)
        {
            view.SetValue(PaddingProperty, value);
        }

        public static Thickness GetPadding(BindableObject view)
        {
            return (Thickness)view.GetValue(PaddingProperty);
        }
    }
}
