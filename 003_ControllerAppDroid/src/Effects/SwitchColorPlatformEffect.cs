/*
 * Colors a SwitchCompat's thumb and track from the SwitchColorOptions true and false colors, and
 * keeps the Forms Switch in step with the native toggle. OnAttached reads both colors once into
 * fields, subscribes to CheckedChange and paints the switch. Each toggle repaints with those
 * cached colors and writes IsToggled back. Subscribing and unsubscribing happen only on JellyBean
 * or later and only for a SwitchCompat.
 */
using Android.Graphics;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Graphics.Drawable;
using ControllerApp.Droid.Effects;
using ControllerApp.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;
using View = Android.Views.View;

[assembly: ExportEffect(typeof(ControllerApp.Droid.Effects.SwitchColorPlatformEffect), "SwitchColorPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class SwitchColorPlatformEffect : BaseEffect
    {
        private Color _trueColor;
        private Color _falseColor;

        private View View => Control ?? Container;

        protected override void OnAttached()
        {
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBean)
            {
                if (View is SwitchCompat control)
                {
                    // Colors are cached here, and OnCheckedChange reuses them rather than reading
                    // the element again.
                    _trueColor = (Color)Element.GetValue(SwitchColorOptions.TrueColorProperty);
                    _falseColor = (Color) Element.GetValue(SwitchColorOptions.FalseColorProperty);

                    control.CheckedChange += OnCheckedChange;
                    SetSwitchColor(control, _trueColor, _falseColor);
                }
            }
        }

        private void OnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            if (View is SwitchCompat control)
            {
                SetSwitchColor(control, _trueColor, _falseColor);
            }

            if (Element is Xamarin.Forms.Switch switchElem)
            {
                // Pushes the native state into the Forms element so bindings see user toggles.
                switchElem.IsToggled = checkedChangeEventArgs.IsChecked;
            }           
        }


        protected override void OnDetached()
        {
            // Unsubscribes from JellyBean (16) upward, matching OnAttached.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBean)
            {
                if (View is SwitchCompat control)
                {
                    control.CheckedChange -= OnCheckedChange;
                }
            }
        }

        public static void SetSwitchColor (SwitchCompat v, Color active, Color inactive)
        {
            // Track colors keep the RGB at alpha 77 of 255 (about 30% opacity). For example,
            // active red 255,0,0 gives a track of 77,255,0,0.
            var activeTrack = (int)Android.Graphics.Color.Argb(77, active.ToAndroid().R, active.ToAndroid().G, active.ToAndroid().B);
            // A white inactive color gets a black track at the same alpha (0x4D is 77) instead of
            // a white one.
            var inactiveTrack = (int)(inactive == Color.White ? Android.Graphics.Color.ParseColor("#4D000000") : Android.Graphics.Color.Argb(77, inactive.ToAndroid().R, inactive.ToAndroid().G, inactive.ToAndroid().B));

            // ColorStateList uses the first state set that matches. The not-checked entry applies
            // when unchecked, and the empty set matches everything else, meaning checked, so the
            // order of the two arrays matters.
            DrawableCompat.SetTintList(v.ThumbDrawable, new Android.Content.Res.ColorStateList(new [] { new [] { -Android.Resource.Attribute.StateChecked }, new int [] { } }, 
                new [] { (int)inactive.ToAndroid(), (int)active.ToAndroid()}));
            DrawableCompat.SetTintList(v.TrackDrawable, new Android.Content.Res.ColorStateList(new [] { new [] { -Android.Resource.Attribute.StateChecked }, new int[] { } }, 
                new[] { inactiveTrack, activeTrack}));
        }
    }
}
