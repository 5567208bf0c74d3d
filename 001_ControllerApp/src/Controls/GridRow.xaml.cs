/*
 * Builds a Xamarin.Forms Grid row whose text, colours, icon, command, fonts and optional
 * right-hand view are all bindable properties. The RowContent mode and the RightContentView value
 * both feed the same two steps: set the touch-effect colour, then add or remove the custom view in
 * grid column 2. SetTouchColor reads the current mode through IsClickable. BuildContent reads it
 * through IsCustomContent. So each handler must run after RowContent holds its new value, which
 * BindableProperty change callbacks ensure. Font properties come from the shared font element
 * definitions, and any change to them makes the row measure itself again.
 */
using System.Windows.Input;
using ControllerApp.Converters;
using ControllerApp.Helpers;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using ImageSource = Xamarin.Forms.ImageSource;

namespace ControllerApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridRow : Grid, IFontElement
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(GridRow),
            string.Empty);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(GridRow),
            Color.Default);

        public static readonly BindableProperty AlternativeTextColorProperty = BindableProperty.Create(
            nameof(AlternativeTextColor),
            typeof(Color),
            typeof(GridRow),
            Color.Default);

        /// <summary>
        /// Changing TouchColor pushes the new colour to the touch effect at once. In Content mode
        /// IsClickable is false, so the effect still gets Color.Default rather than the new value.
        /// </summary>
        public static readonly BindableProperty TouchColorProperty = BindableProperty.Create(
            nameof(TouchColor),
            typeof(Color),
            typeof(GridRow),
            Color.Default,
            propertyChanged: (bindable, value, newValue) =>
            {
                ((GridRow) bindable).SetTouchColor();
            });

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command),
            typeof(ICommand),
            typeof(GridRow));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter),
            typeof(object),
            typeof(GridRow));

        /// <summary>
        /// Each change of mode runs RowContentPropertyChanged, which redoes the touch colour and
        /// the placement of the right-hand view.
        /// </summary>
        public static readonly BindableProperty RowContentProperty = BindableProperty.Create(
            nameof(RowContent),
            typeof(GridRowContent),
            typeof(GridRow),
            propertyChanged: RowContentPropertyChanged);

        public static readonly BindableProperty IsBottomLineVisibleProperty = BindableProperty.Create(
            nameof(IsBottomLineVisible),
            typeof(bool),
            typeof(GridRow),
            true);

        /// <summary>
        /// These reuse the shared font property definitions, so that Xamarin.Forms calls the
        /// IFontElement callbacks below when any of them changes.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty = PublicFontElement.FontFamilyProperty;
        public static readonly BindableProperty FontSizeProperty = PublicFontElement.FontSizeProperty;
        public static readonly BindableProperty FontAttributesProperty = PublicFontElement.FontAttributesProperty;

        /// <summary>
        /// The property is registered under the name RightContentView, which is the name bindings
        /// and XAML must use, not RightContent.
        /// </summary>
        public static readonly BindableProperty RightContentProperty = BindableProperty.Create(
            nameof(RightContentView),
            typeof(View),
            typeof(GridRow),
            propertyChanged: ContentPropertyChanged);

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon),
            typeof(ImageSource),
            typeof(GridRow));

        public static readonly BindableProperty IconVisibleProperty = BindableProperty.Create(
            nameof(IconVisible),
            typeof(bool),
            typeof(GridRow),
            true);

        public static readonly BindableProperty AlternativeTextProperty = BindableProperty.Create(
            nameof(AlternativeText),
            typeof(string),
            typeof(GridRow));

        public static readonly BindableProperty ContentGridWidthProperty = BindableProperty.Create(
            nameof(ContentGridWidth),
            typeof(GridLength),
            typeof(GridRow),
            GridLength.Auto);

        public GridRow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string AlternativeText
        {
            get => (string) GetValue(AlternativeTextProperty);
            set => SetValue(AlternativeTextProperty, value);
        }

        public GridLength ContentGridWidth
        {
            get => (GridLength) GetValue(ContentGridWidthProperty);
            set => SetValue(ContentGridWidthProperty, value);
        }

        public Color TextColor
        {
            get => (Color) GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color AlternativeTextColor
        {
            get => (Color) GetValue(AlternativeTextColorProperty);
            set => SetValue(AlternativeTextColorProperty, value);
        }

        public Color TouchColor
        {
            get => (Color) GetValue(TouchColorProperty);
            set => SetValue(TouchColorProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public GridRowContent RowContent
        {
            get => (GridRowContent) GetValue(RowContentProperty);
            set => SetValue(RowContentProperty, value);
        }

        public View RightContentView
        {
            get => (View) GetValue(RightContentProperty);
            set => SetValue(RightContentProperty, value);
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

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public bool IsBottomLineVisible
        {
            get => (bool) GetValue(IsBottomLineVisibleProperty);
            set => SetValue(IsBottomLineVisibleProperty, value);
        }

        public bool IconVisible
        {
            get => (bool) GetValue(IconVisibleProperty);
            set => SetValue(IconVisibleProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource) GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// With no font size set, the row uses the platform's default named size for a Label.
        /// </summary>
        double IFontElement.FontSizeDefaultValueCreator() =>
            Device.GetNamedSize(NamedSize.Default, typeof(Label));
        /// <summary>
        /// Font changes can alter the text size, so the row's measure is invalidated and the Grid
        /// lays itself out again.
        /// </summary>
        void IFontElement.OnFontAttributesChanged(FontAttributes oldValue, FontAttributes newValue) =>
            InvalidateMeasure();
        void IFontElement.OnFontFamilyChanged(string oldValue, string newValue) =>
            InvalidateMeasure();
        void IFontElement.OnFontSizeChanged(double oldValue, double newValue) =>
            InvalidateMeasure();
        void IFontElement.OnFontChanged(Font oldValue, Font newValue) =>
            InvalidateMeasure();

        /// <summary>
        /// This handler acts only when the new value is a View. For example, replacing view A with
        /// view B in TapContent mode resets the touch colour, removes A from Children, then adds B
        /// in column 2. In Default mode B is still stored in the property but is not added.
        /// </summary>
        private static void ContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is GridRow gridRow) ||
                !(newvalue is View newContent))
                return;

            gridRow.SetTouchColor();
            gridRow.BuildContent(newContent, oldvalue as View);
        }

        /// <summary>
        /// The right-hand view stays stored in RightContentView across mode switches. Each case
        /// decides only whether that view is shown and which touch colour applies.
        /// </summary>
        private static void RowContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is GridRow gridRow) ||
                !(newvalue is GridRowContent gridRowContent))
                return;

            switch (gridRowContent)
            {
                case GridRowContent.Default:
                    gridRow.SetTouchColor();
                    // Default mode drops the right-hand view from the grid. No new content is
                    // passed, so nothing is added back.
                    gridRow.BuildContent(oldContent: gridRow.RightContentView);
                    break;
                case GridRowContent.Content:
                    // Content mode is not tappable, so the touch effect is forced to Color.Default
                    // whatever TouchColor holds.
                    gridRow.SetTouchColor(Color.Default);
                    // Passing the same view as both new and old removes it first and then adds it
                    // again. Switching between Content and TapContent therefore never adds a
                    // second copy of the view.
                    gridRow.BuildContent(gridRow.RightContentView, gridRow.RightContentView);
                    break;
                case GridRowContent.TapContent:
                    gridRow.SetTouchColor();
                    gridRow.BuildContent(gridRow.RightContentView, gridRow.RightContentView);
                    break;
                default:
                    // Enum values outside the three named modes are rejected with an exception.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A colour passed in explicitly takes priority. Otherwise TouchColor is used in Default
        /// and TapContent modes, and Color.Default in Content mode.
        /// </summary>
        private void SetTouchColor(Color? color = default(Color?))
        {
            XamEffects.TouchEffect.SetColor(this, color ?? (IsClickable ? TouchColor : Color.Default));
        }

        /// <summary>
        /// The old view is removed only if it is currently a child, so a view that was never added
        /// is ignored. The new view is added only in Content or TapContent mode.
        /// </summary>
        private void BuildContent(View content = null, View oldContent = null)
        {
            if (oldContent != null && Children.Contains(oldContent))
                Children.Remove(oldContent);

            if (content == null) return;
            if (!IsCustomContent) return;

            Children.Add(content);
            // Column 2 is where custom right-hand content is placed. Any view passed here is
            // always put in that column.
            SetColumn(content, 2);
        }

        /// <summary>
        /// TapContent counts as both custom and clickable. Default mode is only clickable, and
        /// Content mode is only custom.
        /// </summary>
        private bool IsCustomContent => RowContent == GridRowContent.Content
                                        || RowContent == GridRowContent.TapContent;

        private bool IsClickable => RowContent == GridRowContent.Default ||
                                    RowContent == GridRowContent.TapContent;
    }
}
