/*
 * Defines a checkbox view with no content or drawing code of its own: its checked state, label
 * text, text and tint colours and font are all held in bindable properties. Checked binds two-way
 * by default, so a change made on the view flows back to a bound source. Font properties are the
 * shared ones from PublicFontElement, and each font change through IFontElement invalidates the
 * measure so the view is laid out again.
 */
using ControllerApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.Controls
{
	public class NativeCheckbox : View, IFontElement
	{
		public static readonly BindableProperty FontFamilyProperty = PublicFontElement.FontFamilyProperty;
		public static readonly BindableProperty FontSizeProperty = PublicFontElement.FontSizeProperty;
		public static readonly BindableProperty FontAttributesProperty = PublicFontElement.FontAttributesProperty;

		/// <summary>
		/// Starts unchecked.
		/// </summary>
		public static readonly BindableProperty CheckedProperty = BindableProperty.Create(
			nameof(Checked),
			typeof(bool),
			typeof(NativeCheckbox),
			false,
			BindingMode.TwoWay);

		/// <summary>
		/// Text has no default, so it starts null.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			nameof(Text),
			typeof(string),
			typeof(NativeCheckbox));

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
			nameof(TextColor),
			typeof(Color),
			typeof(NativeCheckbox),
			default(Color));

		public static readonly BindableProperty TintOnColorProperty = BindableProperty.Create(
			nameof(TintOnColor),
			typeof(Color),
			typeof(NativeCheckbox),
			default(Color));

		/// <summary>
		/// For a struct like Color, new Color() is the same value as the default(Color) given to
		/// the other colour properties.
		/// </summary>
		public static readonly BindableProperty TintOffColorProperty = BindableProperty.Create(
			nameof(TintOffColor),
			typeof(Color),
			typeof(NativeCheckbox),
			new Color());

		public string Text
		{
			get => (string) GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public Color TextColor
		{
			get => (Color) GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		public Color TintOnColor
		{
			get => (Color) GetValue(TintOnColorProperty);
			set => SetValue(TintOnColorProperty, value);
		}

		public Color TintOffColor
		{
			get => (Color) GetValue(TintOffColorProperty);
			set => SetValue(TintOffColorProperty, value);
		}

		public bool Checked
		{
			get => (bool) GetValue(CheckedProperty);
			set => SetValue(CheckedProperty, value);
		}

		public FontAttributes FontAttributes
		{
			get => (FontAttributes) GetValue(FontAttributesProperty);
			set => SetValue(FontAttributesProperty, value);
		}

		public string FontFamily
		{
			get => (string) GetValue(FontFamilyProperty);
			set => SetValue(FontFamilyProperty, value);
		}

		/// <summary>
		/// Allows named sizes such as Small or Large in XAML as well as numbers.
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get => (double) GetValue(FontSizeProperty);
			set => SetValue(FontSizeProperty, value);
		}
		
		/// <summary>
		/// An unset font size takes the platform's Default named size for this view.
		/// </summary>
		double IFontElement.FontSizeDefaultValueCreator() => Device.GetNamedSize(NamedSize.Default, this);

		void IFontElement.OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue)
		{
			InvalidateMeasure();
		}

		void IFontElement.OnFontFamilyChanged(string oldValue, string newValue)
		{
			InvalidateMeasure();
		}

		void IFontElement.OnFontSizeChanged(double oldValue, double newValue)
		{
			InvalidateMeasure();
		}

		void IFontElement.OnFontChanged(Font oldValue, Font newValue)
		{
			InvalidateMeasure();
		}
	}
}
