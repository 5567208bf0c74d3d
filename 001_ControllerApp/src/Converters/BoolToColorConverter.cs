/*
 * Maps a bound value to one of three colour properties. The properties are read at each call, so a
 * changed colour shows only when the binding next converts; changing the colour alone does not
 * refresh the target.
 */
using System;
using Xamarin.Forms;

namespace ControllerApp.Converters
{
    /// <summary>
    /// Picks one of three colours from a bool? value. The colours are bindable so they can be set
    /// with AppThemeBinding.
    /// </summary>
    public class BoolToColorConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// All three colours default to Color.Default, so a case left unset returns Color.Default
        /// rather than a real colour.
        /// </summary>
        public static readonly BindableProperty TrueColorProperty =
            BindableProperty.Create(nameof(TrueColor), typeof(Color), typeof(BoolToColorConverter), Color.Default);

        public static readonly BindableProperty FalseColorProperty =
            BindableProperty.Create(nameof(FalseColor), typeof(Color), typeof(BoolToColorConverter), Color.Default);

        public static readonly BindableProperty NullColorProperty =
            BindableProperty.Create(nameof(NullColor), typeof(Color), typeof(BoolToColorConverter), Color.Default);

        public Color TrueColor
        {
            get => (Color)GetValue(TrueColorProperty);
            set => SetValue(TrueColorProperty, value);
        }

        public Color FalseColor
        {
            get => (Color)GetValue(FalseColorProperty);
            set => SetValue(FalseColorProperty, value);
        }

        public Color NullColor
        {
            get => (Color)GetValue(NullColorProperty);
            set => SetValue(NullColorProperty, value);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed bool matches. A bool? that has a value arrives boxed as a plain bool.
            // Null, and a value of any other type, fall through to NullColor: true gives
            // TrueColor, while the string "true" gives NullColor.
            if (value is bool flag)
            {
                return flag ? TrueColor : FalseColor;
            }

            return NullColor;
        }

        /// <summary>
        /// A TwoWay binding would throw here on write-back, so bind the colour OneWay.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
