/*
 * Adjusts an entry's native view from the EntryOptions attached properties. It can drop the left
 * padding, remove the background (the underline), and tint the view, its cursor and its selection
 * handles. OnAttached saves the original padding and background before any change. OnDetached puts
 * back just those two, so they return to their saved values after detach.
 */
using Xamarin.Forms.Platform.Android;
using ControllerApp.Effects;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using ControllerApp.Droid.Effects;
using Xamarin.Forms;
using Application = Android.App.Application;
using AndroidHelpers = XamBasePacket.Helpers.AndroidHelpers;
using View = Android.Views.View;

[assembly: ResolutionGroupName("ControllerApp")]
[assembly: ExportEffect(typeof(EntryOptionsPlatformEffect), "EntryOptionsPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class EntryOptionsPlatformEffect : BaseEffect
    {
        private int _left;
        private int _right;
        private int _top;
        private int _bottom;
        private Drawable _oldDrawable;

        private View View => Control ?? Container;

        protected override void OnAttached()
        {
            // Padding is read before any change, so OnDetached can restore the exact original
            // values.
            _left = View.PaddingLeft;
            _right = View.PaddingRight;
            _top = View.PaddingTop;
            _bottom = View.PaddingBottom;

            _oldDrawable = View.Background;

            // Only the left side is zeroed, and the other three sides reuse the saved values. For
            // example, padding 12,8,12,8 becomes 0,8,12,8.
            if (ControllerApp.Effects.EntryOptions.GetRemoveLeftPadding(Element))
                View.SetPadding(0, _top, _right, _bottom);

            if (ControllerApp.Effects.EntryOptions.GetRemoveUnderLine(Element))
            {
                View.Background = null;
            }

            var tintColor = ControllerApp.Effects.EntryOptions.GetTintColor(Element);
            // Color.Default means no tint was requested, so nothing is tinted.
            if (tintColor != Xamarin.Forms.Color.Default)
            {
                AndroidHelpers.TintView(View, tintColor.ToAndroid());
                if (View is EditText text)
                {
                    AndroidHelpers.SetCursorDrawableColor(text, tintColor.ToAndroid());
                    AndroidHelpers.SetHandlesColor(text, tintColor.ToAndroid());
                }
            }
        }

        protected override void OnDetached()
        {
            View.SetPadding(_left, _top, _right, _bottom);
            View.Background = _oldDrawable;
        }
    }
}
