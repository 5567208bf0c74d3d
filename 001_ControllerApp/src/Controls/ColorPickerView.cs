/*
 * View that holds a two-way bindable Color and starts with a transparent background; the shown
 * code attaches no drawing or input to it.
 */
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class ColorPickerView : View
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(ColorPickerView), default(Color),
                BindingMode.TwoWay, propertyChanged: null);

        public ColorPickerView()
        {
            BackgroundColor = Color.Transparent;
        }

        public Color Color
        {
            get => (Color) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}
