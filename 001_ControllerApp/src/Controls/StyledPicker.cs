using System.Collections;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    /// <summary>
    /// Picker for the search pages' filter: items are shown by their Name, and the Title is shown
    /// while nothing is selected.
    /// </summary>
    public class StyledPicker : Picker
    {
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create(nameof(ItemSource), typeof(IList), typeof(StyledPicker),
                propertyChanged: (bindable, oldValue, newValue) => ((StyledPicker) bindable).ItemsSource = (IList) newValue);

        public StyledPicker()
        {
            ItemDisplayBinding = new Binding("Name");
        }

        public IList ItemSource
        {
            get => (IList) GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }
    }
}
