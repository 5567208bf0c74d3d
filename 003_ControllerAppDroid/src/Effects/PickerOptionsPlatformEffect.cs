/*
 * Styles a picker's native TextView from PickerOptions: hint (title) color, horizontal alignment
 * and padding. OnAttached saves the view's current hint colors, gravity and padding before the
 * first Update calls, so OnDetached can put them back. Later changes to the three attached
 * properties rerun only the matching Update method. Each Update leaves the view as it is when its
 * value is the unset default.
 */
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using ControllerApp.Droid.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using PlatformEffect = Xamarin.Forms.Platform.Android.PlatformEffect;
using ResourceConstant = Android.Resource;

[assembly: ExportEffect(typeof(ControllerApp.Droid.Effects.PickerOptionsPlatformEffect), "PickerOptionsPlatformEffect")]

namespace ControllerApp.Droid.Effects
{
    public class PickerOptionsPlatformEffect : BaseEffect
    {
        private Android.Content.Res.ColorStateList _defaultHintColor;
		private GravityFlags _defaultAlignment;

        private int _defaultBottomPadding;
        private int _defaultTopPadding;
        private int _defaultLeftPadding;
        private int _defaultRightPadding;

        /// <summary>
        /// Null when the native view is not a TextView. OnAttached and OnElementPropertyChanged
        /// return early in that case, which the Update methods rely on because they don't check.
        /// </summary>
        private TextView View => (Control ?? Container) as TextView;

        protected override void OnAttached()
        {
            if (View == null)
            {
                return;
            }

            // Saved before UpdateTitle, UpdateAlignment and UpdatePadding run; otherwise the
            // values restored on detach would be the effect's own.
            _defaultHintColor = View.HintTextColors;
	        _defaultAlignment = View.Gravity;

            _defaultBottomPadding = View.PaddingBottom;
            _defaultTopPadding = View.PaddingTop;
            _defaultLeftPadding = View.PaddingLeft;
            _defaultRightPadding = View.PaddingRight;

            UpdateTitle();
	        UpdateAlignment();
            UpdatePadding();
        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);

            if (View == null)
            {
                return;
            }


            if (args.PropertyName == ControllerApp.Effects.PickerOptions.TitleColorProperty.PropertyName)
            {
                UpdateTitle();
            }
            else if (args.PropertyName == ControllerApp.Effects.PickerOptions.TitleHorizontalAlignmentProperty.PropertyName)
            {
                UpdateAlignment();
            }
            else if (args.PropertyName == ControllerApp.Effects.PickerOptions.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
        }

        protected override void OnDetached()
        {
            // A disposed effect leaves the view untouched.
            if (IsDisposed)
            {
                return;
            }

             View?.SetHintTextColor(_defaultHintColor);
            View?.SetPadding(_defaultLeftPadding, _defaultTopPadding, _defaultRightPadding, _defaultBottomPadding);

            if (View == null)
            {
                return;
            }

            View.Gravity = _defaultAlignment;
        }

        private void UpdateTitle()
        {
            var hintColor = ControllerApp.Effects.PickerOptions.GetTitleColor(Element);
            if (hintColor != Xamarin.Forms.Color.Default)
            {
                View.SetHintTextColor(hintColor.ToAndroid());
            }

        }

        private void UpdateAlignment()
        {
	        var align = ControllerApp.Effects.PickerOptions.GetTitleHorizontalAlignment(Element);
	        // Start is treated as no request, so the view keeps its own gravity. Center maps to
	        // CenterHorizontal through ToHorizontalGravity.
	        if (align != Xamarin.Forms.TextAlignment.Start)
	        {
		        View.Gravity = align.ToHorizontalGravity();
	        }
        }

        private void UpdatePadding()
        {
            var padding = ControllerApp.Effects.PickerOptions.GetPadding(Element);
            if (padding != default(Thickness))
            {
                // Each side is cast to int, dropping any fraction (8.7 becomes 8), and passed to
                // SetPadding, which takes pixels.
                View.SetPadding((int)padding.Left, (int)padding.Top, (int)padding.Right, (int)padding.Bottom);
            }
        }
    }
}
