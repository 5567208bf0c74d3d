/*
 * Icon-and-text view that acts as a check box: a tap flips IsChecked, and each change of IsChecked
 * copies CheckedIcon or UnCheckedIcon into the inherited Icon. The two icon properties are only
 * read at the moment IsChecked changes, so setting them later does not change what is shown until
 * the next toggle.
 */
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class CheckBox : IconTextView
    {
        public CheckBox() : this(true)
        { }

        /// <summary>
        /// Passing false leaves out the tap handler, so the state changes only through the property
        /// or a binding.
        /// </summary>
        public CheckBox(bool withGesture = true)
        {
            if (withGesture)
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += (sender, args) => IsChecked = !IsChecked;
                GestureRecognizers.Add(tapGesture);
            }
        }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay,
                propertyChanged: IsCheckedPropertyChanged);


        public static readonly BindableProperty CheckedIconProperty =
            BindableProperty.Create(nameof(CheckedIcon), typeof(ImageSource), typeof(CheckBox), null, BindingMode.TwoWay);

        public static readonly BindableProperty UnCheckedIconProperty =
            BindableProperty.Create(nameof(UnCheckedIcon), typeof(ImageSource), typeof(CheckBox), null, BindingMode.TwoWay);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public ImageSource CheckedIcon
        {
            get => (ImageSource)GetValue(CheckedIconProperty);
            set => SetValue(CheckedIconProperty, value);
        }

        public ImageSource UnCheckedIcon
        {
            get => (ImageSource)GetValue(UnCheckedIconProperty);
            set => SetValue(UnCheckedIconProperty, value);
        }

        private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Runs only on a real change of value; since the default is false, a new box keeps its
            // inherited Icon until IsChecked first becomes true.
            if (bindable is CheckBox checkBox && newValue is bool isChecked)
            {
                checkBox.Icon = isChecked ? checkBox.CheckedIcon : checkBox.UnCheckedIcon;
            }
        }
    }
}
