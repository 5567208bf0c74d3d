/*
 * Wraps a Picker in a headless grid together with a styled bottom line and a chevron arrow, so the
 * picker reads as an underlined field with a drop-down mark. Only the item display binding is
 * passed through to the inner picker.
 */
using ControllerApp.Effects;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;
using ControllerApp.Helpers;

namespace ControllerApp.Controls
{
    public class EvvirenPicker : ContentView
    {
        private readonly Picker _picker;

        public EvvirenPicker()
        {
            _picker = new Picker();
            
            var mainGrid = new Grid{Padding = new Thickness(0, 0, 25, 0)};

            var bottomLine = new BoxView
            {
                Style = (Style) Application.Current.Resources["IosLine"],
            };

            // End alignment puts the arrow at the grid's right edge, and the 25-unit shift moves
            // it into the right padding, outside the picker's area.
            var arrow = new SvgCachedImage
            {
                HorizontalOptions = LayoutOptions.End,
                Source = ImageNameHelper.ChevronDown,
                TranslationX = 25,
            };

            CompressedLayout.SetIsHeadless(mainGrid, true);
            PickerOptions.SetOn(_picker, true);
            PickerOptions.SetTitleColor(_picker, ColorsHelper.PlaceholderColor);
            
            mainGrid.Children.Add(bottomLine);
            mainGrid.Children.Add(arrow);
            mainGrid.Children.Add(_picker);

            Content = mainGrid;
        }

        public BindingBase ItemDisplayBinding
        {
            get => _picker?.ItemDisplayBinding;
            set
            {
                if (_picker != null)
                    _picker.ItemDisplayBinding = value;
            }
        }
    }
}
