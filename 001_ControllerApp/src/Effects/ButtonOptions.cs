/*
 * Declares attached bindable properties for button styling: all-caps, image and title insets, font
 * auto-size and word wrap. It also declares an on/off flag and a routing effect whose id names the
 * platform effect that reads these values. Each property has a static Get/Set pair whose names
 * match the registered name, so XAML attached-property syntax can find them. The setters only
 * store values on the view. Nothing in this class adds the effect or applies the settings.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class ButtonOptions
    {
        /// <summary>
        /// Taken from the shared generic helper over the private effect type, so each options class
        /// gets its own flag property.
        /// </summary>
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<ButtonOptionsEffect>.OnProperty;

        /// <summary>
        /// Defaults to true, so a button that never sets it reads as all caps. Every other flag in
        /// this class defaults to false.
        /// </summary>
        public static readonly BindableProperty IsAllCapsProperty = BindableProperty.CreateAttached(
            "IsAllCaps",
            typeof(bool),
            typeof(ButtonOptions),
            true);

        /// <summary>
        /// Defaults to a Thickness with all four sides zero, so an unset view reports no image
        /// inset.
        /// </summary>
        public static readonly BindableProperty ImageInsetsProperty = BindableProperty.CreateAttached(
            "ImageInsets",
            typeof(Thickness),
            typeof(ButtonOptions),
            new Thickness());

        /// <summary>
        /// Same all-zero default as the image insets. It is a separate property, so title and image
        /// spacing can differ per view.
        /// </summary>
        public static readonly BindableProperty TitleInsetsProperty = BindableProperty.CreateAttached(
            "TitleInsets",
            typeof(Thickness),
            typeof(ButtonOptions),
            new Thickness());

        public static readonly BindableProperty FontAutoSizeProperty = BindableProperty.CreateAttached(
            "FontAutoSize",
            typeof(bool),
            typeof(ButtonOptions),
            false);

        public static readonly BindableProperty WordWrapProperty = BindableProperty.CreateAttached(
            "WordWrap",
            typeof(bool),
            typeof(ButtonOptions),
            false);

        /// <summary>
        /// Private, so it can't be added from outside. The id string in its base call must match
        /// the id under which the platform effect is exported, or no platform effect is found.
        /// </summary>
        private class ButtonOptionsEffect : RoutingEffect
        {
            public ButtonOptionsEffect()
                : base("ControllerApp.ButtonOptionsPlatformEffect")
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

        public static void SetIsAllCaps(BindableObject view, bool value)
        {
            view.SetValue(IsAllCapsProperty, value);
        }

        public static bool GetIsAllCaps(BindableObject view)
        {
            // Reads back the stored value, or the registered default of true when the view never
            // set it.
            return (bool)view.GetValue(IsAllCapsProperty);
        }

        public static void SetImageInsets(BindableObject view, Thickness value)
        {
            view.SetValue(ImageInsetsProperty, value);
        }

        public static Thickness GetImageInsets(BindableObject view)
        {
            // Unboxes the stored Thickness. On a view that never set it, this yields all sides
            // zero.
            return (Thickness)view.GetValue(ImageInsetsProperty);
        }

        public static void SetTitleInsets(BindableObject view, Thickness value)
        {
            view.SetValue(TitleInsetsProperty, value);
        }

        public static Thickness GetTitleInsets(BindableObject view)
        {
            return (Thickness)view.GetValue(TitleInsetsProperty);
        }

        public static void SetFontAutoSize(BindableObject view, bool value)
        {
            view.SetValue(FontAutoSizeProperty, value);
        }

        public static bool GetFontAutoSize(BindableObject view)
        {
            return (bool)view.GetValue(FontAutoSizeProperty);
        }

        public static void SetWordWrap(BindableObject view, bool value)
        {
            view.SetValue(WordWrapProperty, value);
        }

        public static bool GetWordWrap(BindableObject view)
        {
            return (bool)view.GetValue(WordWrapProperty);
        }
    }
}
