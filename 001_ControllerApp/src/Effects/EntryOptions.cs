/*
 * Declares attached bindable properties for entry fields, plus an on/off flag and a routing effect
 * that names the matching platform effect. The properties cover left padding, underline, tint
 * color and a return-type value. Values live on each view and are read back through typed Get/Set
 * pairs that XAML uses for attached syntax. Storing a value here only records it on the view.
 * Applying it is left to whatever platform effect reads these properties.
 */
using Xamarin.Forms;

namespace ControllerApp.Effects
{
    public static class EntryOptions
    {
        public static readonly BindableProperty OnProperty = XamBasePacket.Effects.BaseOptions<EntryOptionsEffect>.OnProperty;

        /// <summary>
        /// Defaults to false, so padding is kept unless a view sets it to true.
        /// </summary>
        public static readonly BindableProperty RemoveLeftPaddingProperty = BindableProperty.CreateAttached(
            "RemoveLeftPadding",
            typeof(bool),
            typeof(EntryOptions),
            false);

        /// <summary>
        /// Defaults to false, so the underline stays unless a view opts out.
        /// </summary>
        public static readonly BindableProperty RemoveUnderLineProperty = BindableProperty.CreateAttached(
            "RemoveUnderLine",
            typeof(bool),
            typeof(EntryOptions),
            false);

        /// <summary>
        /// The default is default(Color), the struct's zero value, rather than a named color.
        /// </summary>
        public static readonly BindableProperty TintColorProperty = BindableProperty.CreateAttached(
            "TintColor",
            typeof(Color),
            typeof(EntryOptions),
            default(Color));

        /// <summary>
        /// Holds a Xamarin.Forms ReturnType value and defaults to ReturnType.Default. The getter
        /// and setter use that enum type.
        /// </summary>
        public static readonly BindableProperty NumericKeyboardTypeProperty = BindableProperty.CreateAttached(
            "NumericKeyboardType",
            typeof(ReturnType),
            typeof(EntryOptions),
            ReturnType.Default);

        /// <summary>
        /// Private routing effect. Its id string must match the exported platform effect's id for
        /// the effect to resolve.
        /// </summary>
        private class EntryOptionsEffect : RoutingEffect
        {
            public EntryOptionsEffect()
                : base("ControllerApp.EntryOptionsPlatformEffect")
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

        public static void SetRemoveLeftPadding(BindableObject view, bool value)
        {
            view.SetValue(RemoveLeftPaddingProperty, value);
        }

        public static bool GetRemoveLeftPadding(BindableObject view)
        {
            return (bool)view.GetValue(RemoveLeftPaddingProperty);
        }

        public static void SetRemoveUnderLine(BindableObject view, bool value)
        {
            view.SetValue(RemoveUnderLineProperty, value);
        }

        public static bool GetRemoveUnderLine(BindableObject view)
        {
            return (bool)view.GetValue(RemoveUnderLineProperty);
        }

        public static void SetTintColor(BindableObject view, Color value)
        {
            view.SetValue(TintColorProperty, value);
        }

        public static Color GetTintColor(BindableObject view)
        {
            return (Color)view.GetValue(TintColorProperty);
        }

        public static void SetNumericKeyboardType(BindableObject view, ReturnType value)
        {
            view.SetValue(NumericKeyboardTypeProperty, value);
        }

        public static ReturnType GetNumericKeyboardType(BindableObject view)
        {
            // Unboxes to ReturnType. A view that never set it yields ReturnType.Default.
            return (ReturnType)view.GetValue(NumericKeyboardTypeProperty);
        }
    }
}
