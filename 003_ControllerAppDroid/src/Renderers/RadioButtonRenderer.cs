/*
 * Renders the Forms RadioButton as an AppCompatRadioButton and syncs text, checked state, text
 * color and button tint between the two. OnElementChanged creates the native control once, saving
 * its default text colors and subscribing to CheckedChange, then copies the element's values.
 * Property changes update only the matching part. Native toggles write Checked back to the
 * element, so checked state flows both ways. Both OnElementChanged and OnElementPropertyChanged
 * swallow any exception in an empty catch.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Widget;
using ControllerApp.Controls.RadioButton;
using ControllerApp.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using AndroidButton = AndroidX.AppCompat.Widget.AppCompatRadioButton;
using AppCompatSwitch = AndroidX.AppCompat.Widget.AppCompatRadioButton;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;
using RadioButton = ControllerApp.Controls.RadioButton.RadioButton;

[assembly: ExportRenderer(typeof(RadioButton), typeof(RadioButtonRenderer))]
namespace ControllerApp.Droid.Renderers
{
    public class RadioButtonRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<RadioButton, AppCompatSwitch>
    {
        /// <summary>
        /// Native text colors captured at creation, used to restore the look when TextColor is set
        /// back to Color.Default.
        /// </summary>
        Android.Content.Res.ColorStateList _defaultTextColor;

        public RadioButtonRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<RadioButton> e)
        {
            try
            {
                base.OnElementChanged(e);
                if (Control == null)
                {

                    var radioButton = new AppCompatSwitch(Context);

                    // Read before any custom color is applied, so it holds the platform's own
                    // colors.
                    _defaultTextColor = radioButton.TextColors;

                    radioButton.CheckedChange += radButton_CheckedChange;


                    base.SetNativeControl(radioButton);
                }
                

                // NewElement is used directly here; when it is null, the resulting exception is
                // caught by the empty catch below.
                Control.Text = e.NewElement.Text;
                // Setting Checked raises CheckedChange, which writes the same value back to
                // Element.Checked.
                Control.Checked = e.NewElement.Checked;

                UpdateTextColor();
                UpdateIconColor();
            }
            catch (Exception)
            {
            }
        }
        void radButton_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            // Guards against callbacks that arrive when no element is attached.
            if (Element != null && e != null)
            {
                Element.Checked = e.IsChecked;
            }
        }


        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                base.OnElementPropertyChanged(sender, e);
                if (e.PropertyName == RadioButton.CheckedProperty.PropertyName)
                {
                    // Covers the element-to-native direction; radButton_CheckedChange covers
                    // native-to-element.
                    Control.Checked = Element.Checked;
                }

                if (e.PropertyName == RadioButton.TextProperty.PropertyName)
                {
                    Control.Text = Element.Text;
                }

                if (e.PropertyName == RadioButton.TextColorProperty.PropertyName)
                {
                    UpdateTextColor();
                }

                if (e.PropertyName == RadioButton.IconColorProperty.PropertyName)
                {
                    UpdateIconColor();
                }
            }
            catch (Exception)
            {
            }
        }

        void UpdateTextColor()
        {
            if (Control == null || Element == null)
                return;


            if (Element.TextColor == Xamarin.Forms.Color.Default)
            {
                Control.SetTextColor(_defaultTextColor);
                return;
            }

            Control.SetTextColor(Element.TextColor.ToAndroid());



        }
        void UpdateIconColor()
        {
            if (Control == null || Element == null)
                return;

            // An unset icon color leaves the current tint in place rather than resetting it.
            if (Element.IconColor != default(Xamarin.Forms.Color))
            {
                // The same color is given for the unchecked and checked states, so the button tint
                // does not change when toggled.
                Android.Content.Res.ColorStateList colorStateList = new Android.Content.Res.ColorStateList(new int[][]
                {
                    new int[]{ -Android.Resource.Attribute.StateChecked },
                    new int[]{ Android.Resource.Attribute.StateChecked }
                },new int[]
                {
                    (int)Element.IconColor.ToAndroid(),
                    (int)Element.IconColor.ToAndroid()
                });
                CompoundButtonCompat.SetButtonTintList(Control, colorStateList);
            }
        }
    }





}
