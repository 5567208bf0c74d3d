/*
 * Shows a color wheel from the ColorPickerView library for a Forms ColorPickerView and keeps its
 * color in step with Element.Color in both directions. The renderer is the wheel's color listener,
 * so user picks are written to Element.Color. Element.Color changes are written to the library's
 * ColorPickerPreferenceManager under the same preference name given to the builder.
 */
using System.ComponentModel;
using Android.Content;
using AndroidX.Core.Content;
using Com.Telmelor.Colorpickerview;
using Com.Telmelor.Colorpickerview.Listeners;
using Com.Telmelor.Colorpickerview.Preference;
using ControllerApp.Controls;
using ControllerApp.Droid.Renderers;
using Java.Lang;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using ColorExtensions = Xamarin.Forms.Platform.Android.ColorExtensions;


[assembly: ExportRenderer(typeof(ColorPickerView), typeof(ColorPickerViewRenderer))]
namespace ControllerApp.Droid.Renderers
{
    public class ColorPickerViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<ColorPickerView, ColorPickerViewDotNet>, IColorListener
    {
        /// <summary>
        /// Shared key between the builder's SetPreferenceName and every SetColor call; changing one
        /// without the other breaks the link.
        /// </summary>
        private const string PreferenceName = "mainColorPicker";
        public ColorPickerViewRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<ColorPickerView> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                var colorPickerView = new ColorPickerViewDotNet.Builder(Context)
                                .SetColorListener(this)
                                .SetPreferenceName(PreferenceName)
                                .SetActionMode(ActionMode.Last)
                                .SetPaletteDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.palette))
                                .SetSelectorDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.colorpickerview_wheel))
                                .Build();

                // Stores the element's starting color before the native control is set, even when
                // it is the default color.
                ColorPickerPreferenceManager.GetInstance(Context)
                    .SetColor(PreferenceName, Element.Color.ToAndroid());

                SetNativeControl(colorPickerView);
            }

            if (e.OldElement != null)
            {
                // The listener is cleared on every element change and set again just below when a
                // new element exists.
                Control.ColorListener = null;
            }

            if (e.NewElement != null)
            {
                Control.ColorListener = this;
                // Default means no color was chosen, so the stored color is left as is.
                if (Element.Color != default(Xamarin.Forms.Color))
                {
                    ColorPickerPreferenceManager.GetInstance(Context)
                        .SetColor(PreferenceName, Element.Color.ToAndroid());
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            if (e.PropertyName == ColorPickerView.ColorProperty.PropertyName)
            {
                if (Element.Color != default(Xamarin.Forms.Color))
                {
                    ColorPickerPreferenceManager.GetInstance(Context)
                        .SetColor(PreferenceName, Element.Color.ToAndroid());
                }
            }
        }

        public void OnColorSelected(int color, bool fromUser)
        {
            if (fromUser)
            {
                // Only user picks reach Element.Color. That set raises a property change, which
                // stores the same color back through OnElementPropertyChanged.
                Element.Color = new Android.Graphics.Color(color).ToColor();
            }
        }
    }
}
