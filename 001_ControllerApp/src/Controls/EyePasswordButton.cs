/*
 * Image button that toggles IsPassword on each click and redraws its icon from one of two
 * font-icon glyphs to match. The icon's color is bound to this button's Color property, so a new
 * color reaches the current icon without rebuilding it.
 */
using System;
using Xamarin.Forms;
using ControllerApp.Controls.ImageSources;

namespace ControllerApp.Controls
{
    public class EyePasswordButton : ImageButton
    {
        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(EyePasswordButton), false, 
                BindingMode.TwoWay, propertyChanged: IsPasswordPropertyChanged);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(EyePasswordButton), new Color(), BindingMode.OneWay);

        /// <summary>
        /// Rebuilds the whole image source, including a fresh color binding, because the glyph is
        /// fixed when the source is created.
        /// </summary>
        private static void IsPasswordPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((EyePasswordButton) bindable).ApplyIcon();
        }

        public EyePasswordButton()
        {
            BackgroundColor = Color.Transparent;
            // Called here because the default false never triggers the change callback, so without
            // it the button would start with no image.
            ApplyIcon();
            Clicked += OnClicked;
        }

        private void OnClicked(object sender, EventArgs e)
        {
            IsPassword = !IsPassword;
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        
        private void ApplyIcon()
        {
            var source = new FontAwesomeImageSource {Glyph = IsPassword ? $"{'\uF06E'}" : $"{'\uF070'}"};

            source.SetBinding(Xamarin.Forms.FontImageSource.ColorProperty,
                new Binding { Source = this, Path = ColorProperty.PropertyName });

            Source = source;
        }
    }
}
