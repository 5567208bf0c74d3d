// Stand-in for Mono.Android's AndroidX bindings (not served here): the AppCompat widgets and Core compat helpers the code calls.
using Android.Content;
using Android.Content.Res;
using Android.Widget;
using Drawable = Android.Graphics.Drawables.Drawable;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context)
        {
        }

        public bool SupportAllCaps { get; private set; } = true;

        /// <summary>
        /// Only stores the flag; AppCompat also turns the all-caps display of the text on or off.
        /// </summary>
        public void SetSupportAllCaps(bool allCaps) => SupportAllCaps = allCaps;
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context)
        {
        }

        public ColorStateList SupportButtonTintList
        {
            get => ButtonTintList;
            set => ButtonTintList = value;
        }
    }

    public class AppCompatRadioButton : RadioButton
    {
        public AppCompatRadioButton(Context context) : base(context)
        {
        }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        public Drawable ThumbDrawable { get; set; } = new Drawable();
        public Drawable TrackDrawable { get; set; } = new Drawable();
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static void SetTintList(global::Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) => drawable.TintList = tint;
    }
}

namespace AndroidX.Core.Widget
{
    public static class CompoundButtonCompat
    {
        public static void SetButtonTintList(CompoundButton button, ColorStateList tint) => button.ButtonTintList = tint;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        // A drawable for an app resource id; 0 names no resource, as on Android.
        public static Drawable GetDrawable(Context context, int id)
        {
            if (id == 0) throw new Java.Lang.RuntimeException("Resource ID #0x0 not found");
            // Any nonzero id gives a new blank drawable here; Android loads that resource or
            // throws if it does not exist.
            return new Drawable();
        }
    }
}
