/*
 * Lays out an icon and a label side by side in a two-column grid whose columns size to their
 * content. The inner label and image hold no values of their own: each is bound, with the view
 * itself as source, to its bindable properties, so setting Text, Icon, sizes or font on the view
 * updates them. Changing Rtl rebuilds the whole layout with the columns swapped. Hiding the icon
 * removes the column spacing. Font changes arrive through IFontElement and trigger a re-measure.
 */
using ControllerApp.Helpers;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.Controls
{
	public class IconTextView : Grid, IFontElement
	{
		/// <summary>
		/// Column spacing as it stood when the constructor ran; it is restored whenever IconVisible
		/// turns true.
		/// </summary>
		private readonly double _defaultColumnSpacing;

		public IconTextView()
		{
			// Captured before anything else so the IconVisible callback has a value to restore.
			_defaultColumnSpacing = ColumnSpacing;
			BuildView();
		}

		/// <summary>
		/// Creates a new label and image on each call and clears the old children first, which lets
		/// the Rtl callback rerun it to swap columns.
		/// </summary>
		private void BuildView()
		{
			var label = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
			};

			label.SetBinding(Label.TextProperty, new Binding {Source = this, Path = TextProperty.PropertyName});
			label.SetBinding(Label.TextColorProperty,
				new Binding {Source = this, Path = TextColorProperty.PropertyName});
			label.SetBinding(Label.FontSizeProperty, new Binding {Source = this, Path = FontSizeProperty.PropertyName});
			label.SetBinding(Label.FontFamilyProperty, new Binding {Source = this, Path = FontFamilyProperty.PropertyName});
			label.SetBinding(Label.FontAttributesProperty,
				new Binding {Source = this, Path = FontAttributesProperty.PropertyName});
			label.SetBinding(Label.FormattedTextProperty,
				new Binding {Source = this, Path = FormattedTextProperty.PropertyName});

			// These fixed sizes are replaced at once by the bindings below, whose ImageWidth and
			// ImageHeight default to the same 20.
			var iconImage = new CachedImage
			{
				HeightRequest = 20,
				WidthRequest = 20,
			};

			iconImage.SetBinding(VisualElement.WidthRequestProperty,
				new Binding {Source = this, Path = ImageWidthProperty.PropertyName});
			iconImage.SetBinding(VisualElement.HeightRequestProperty,
				new Binding {Source = this, Path = ImageHeightProperty.PropertyName});
			iconImage.SetBinding(CachedImage.SourceProperty,
				new Binding {Source = this, Path = IconProperty.PropertyName});
			iconImage.SetBinding(IsVisibleProperty,
				new Binding {Source = this, Path = IconVisibleProperty.PropertyName});

			ColumnDefinitions = new ColumnDefinitionCollection
			{
				new ColumnDefinition {Width = GridLength.Auto},
				new ColumnDefinition {Width = GridLength.Auto}
			};

			// Rtl false, its default, puts the icon in column 0 and the text in column 1; true
			// swaps them, giving text then icon.
			if (Rtl)
			{
				SetColumn(iconImage, 1);
				SetColumn(label, 0);
			}
			else
			{
				SetColumn(iconImage, 0);
				SetColumn(label, 1);
			}

			// Clearing first keeps a rebuild from leaving the previous label and image in the grid
			// beside the new ones.
			Children.Clear();
			Children.Add(label);
			Children.Add(iconImage);
		}

		public bool IconVisible
		{
			get => (bool) GetValue(IconVisibleProperty);
			set => SetValue(IconVisibleProperty, value);
		}

		public double ImageHeight
		{
			get => (double) GetValue(ImageHeightProperty);
			set => SetValue(ImageHeightProperty, value);
		}

		public double ImageWidth
		{
			get => (double) GetValue(ImageWidthProperty);
			set => SetValue(ImageWidthProperty, value);
		}

		public ImageSource Icon
		{
			get => (ImageSource) GetValue(IconProperty);
			set => SetValue(IconProperty, value);
		}

		public string Text
		{
			get => (string) GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public FormattedString FormattedText
		{
			get => (FormattedString) GetValue(FormattedTextProperty);
			set => SetValue(FormattedTextProperty, value);
		}

		public Color TextColor
		{
			get => (Color) GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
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
		/// Lets XAML give a named size such as Large as well as a number.
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get => (double) GetValue(FontSizeProperty);
			set => SetValue(FontSizeProperty, value);
		}

		public bool Rtl
		{
			get => (bool) GetValue(RtlProperty);
			set => SetValue(RtlProperty, value);
		}

		public static readonly BindableProperty IconProperty = BindableProperty.Create(
			nameof(Icon),
			typeof(ImageSource),
			typeof(IconTextView),
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			nameof(Text),
			typeof(string),
			typeof(IconTextView),
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(
			nameof(FormattedText),
			typeof(FormattedString),
			typeof(IconTextView),
			defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
			nameof(TextColor),
			typeof(Color),
			typeof(IconTextView),
			default(Color)
		);

		/// <summary>
		/// Shared with PublicFontElement rather than created here; NativeCheckbox reuses the same
		/// fields.
		/// </summary>
		public static readonly BindableProperty FontFamilyProperty = PublicFontElement.FontFamilyProperty;

		public static readonly BindableProperty FontSizeProperty = PublicFontElement.FontSizeProperty;

		public static readonly BindableProperty FontAttributesProperty = PublicFontElement.FontAttributesProperty;

		public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(
			nameof(ImageHeight),
			typeof(double),
			typeof(IconTextView),
			20.0,
			BindingMode.TwoWay
		);

		public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(
			nameof(ImageWidth),
			typeof(double),
			typeof(IconTextView),
			20.0,
			BindingMode.TwoWay
		);

		public static readonly BindableProperty IconVisibleProperty = BindableProperty.Create(
			nameof(IconVisible),
			typeof(bool),
			typeof(IconTextView),
			true,
			BindingMode.TwoWay,
			propertyChanged: InIconVisiblePropertyChanged
		);

		/// <summary>
		/// Zero spacing while hidden keeps the gap between columns from showing before the label;
		/// showing the icon again restores the captured spacing. Values that are not bool are
		/// ignored.
		/// </summary>
		private static void InIconVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is IconTextView iTextView && newValue is bool isIconVisible)
				iTextView.ColumnSpacing = isIconVisible ? iTextView._defaultColumnSpacing : 0.0;
		}

		/// <summary>
		/// No default is given, so Rtl starts false; any change calls BuildView to rebuild with the
		/// columns swapped.
		/// </summary>
		public static readonly BindableProperty RtlProperty = BindableProperty.Create(
			nameof(Rtl),
			typeof(bool),
			typeof(IconTextView),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: (bindable, value, newValue) => ((IconTextView) bindable).BuildView()
		);

		/// <summary>
		/// An unset font size takes the platform's Default named size for this view.
		/// </summary>
		double IFontElement.FontSizeDefaultValueCreator() => Device.GetNamedSize(NamedSize.Default, this);

		/// <summary>
		/// Each font change invalidates the measure so the grid is sized again for the new text.
		/// </summary>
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
