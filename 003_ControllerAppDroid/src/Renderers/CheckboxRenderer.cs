/*
 * Renders the shared NativeCheckbox on Android as an AppCompatCheckBox and keeps the two in sync
 * in both directions. OnElementChanged creates the native control once, copies the element's text,
 * color, checked state, tint and font, and moves the CheckedChange subscription to the new
 * element. OnElementPropertyChanged then copies single properties as they change, reusing
 * SetTintColor and UpdateFont. ControlOnCheckedChange sends taps on the native box back to the
 * element.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

using AndroidX.AppCompat.Widget;

using ControllerApp.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;

[assembly: ExportRenderer(typeof(NativeCheckbox), typeof(ControllerApp.Droid.Renderers.CheckboxRenderer))]
namespace ControllerApp.Droid.Renderers
{
    /// <summary>
    /// Quelle: https://stackoverflow.com/a/54731288
    /// </summary>
    public class CheckboxRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<NativeCheckbox, AppCompatCheckBox>
    {
        public CheckboxRenderer(Context context) : base(context)
        { }

        protected override void OnElementChanged(ElementChangedEventArgs<NativeCheckbox> e)
        {
            base.OnElementChanged(e);

            // The native control is created only once, so a later element swap reuses it.
            if (Control == null)
                SetNativeControl(new AppCompatCheckBox(Context));

            // Detaching before the new element attaches again keeps the handler from being added
            // twice.
            if (e.OldElement != null)
                Control.CheckedChange -= ControlOnCheckedChange;

            if (e.NewElement != null)
            {
                Control.Text = Element.Text;

                // Color.Default leaves the native text color as it is rather than resetting it.
                if (Element.TextColor != Color.Default)
                    Control.SetTextColor(Element.TextColor.ToAndroid());

                // The checked state is set before the handler is attached, so this initial value
                // is not written back to the element.
                Control.Checked = Element.Checked;

                SetTintColor();
                UpdateFont();

                Control.CheckedChange += ControlOnCheckedChange;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Changes that arrive before the control exists are skipped, because OnElementChanged
            // copies all values when it creates the control.
            if (Control == null) return;

            if (e.PropertyName == NativeCheckbox.TextProperty.PropertyName)
                Control.Text = Element.Text;

            if (e.PropertyName == NativeCheckbox.CheckedProperty.PropertyName)
                Control.Checked = Element.Checked;

            if (e.PropertyName == NativeCheckbox.TextColorProperty.PropertyName)
                if (Element.TextColor != Color.Default)
                    Control.SetTextColor(Element.TextColor.ToAndroid());

            if (e.PropertyName == NativeCheckbox.TintOffColorProperty.PropertyName ||
                e.PropertyName == NativeCheckbox.TintOnColorProperty.PropertyName)
                SetTintColor();

            if (e.PropertyName == NativeCheckbox.FontAttributesProperty.PropertyName)
            {
                UpdateFont();
                return;
            }

            if (e.PropertyName == NativeCheckbox.FontFamilyProperty.PropertyName)
            {
                UpdateFont();
                return;
            }

            if (e.PropertyName == NativeCheckbox.FontSizeProperty.PropertyName)
                UpdateFont();
        }

        private void SetTintColor()
        {
            // ColorStateList uses the first entry that matches, so the checked state comes first
            // and the empty array catches every other state; the colors array must keep this
            // order.
            var states = new[]
            {
                new[] {Android.Resource.Attribute.StateChecked},
                new int[0]
            };

            var colorList = Control.SupportButtonTintList;

            // The checked color comes from TintOnColor, otherwise from the current tint list,
            // otherwise black.
            var colorTintFalse = Element.TintOnColor != Color.Default
                ? Element.TintOnColor.ToAndroid()
                : colorList?.GetColorForState(new[] { 0 }, Android.Graphics.Color.Black) ?? Color.Black.ToAndroid();


            // The unchecked color comes from TintOffColor, otherwise from the current tint list,
            // otherwise the checked color.
            var colorTintTrue = Element.TintOffColor != Color.Default
                ? Element.TintOffColor.ToAndroid()
                : colorList?.GetColorForState(new[] { 1 }, Android.Graphics.Color.White) ?? colorTintFalse;

            var colors = new[]
            {
                colorTintFalse,
                colorTintTrue
            };

            Control.SupportButtonTintList = new ColorStateList(states, colors);
        }

        private void ControlOnCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs checkedChangeEventArgs)
        {
            // Writing to the element raises a property change that sets Control.Checked to the
            // value it already has.
            Element.Checked = checkedChangeEventArgs.IsChecked;
        }

        private void UpdateFont()
        {
            // With an empty FontFamily the typeface is left unchanged, so FontAttributes have no
            // effect on their own.
            if (!string.IsNullOrEmpty(Element.FontFamily))
                Control.Typeface = Android.Graphics.Typeface.Create(Element.FontFamily, Element.FontAttributes.ToTypefaceStyle());

            Control.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)Element.FontSize);
        }
    }
}
