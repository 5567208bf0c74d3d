/*
 * Grid that shows an icon above a label, or beside it when IsLandscape is true. InitControls
 * builds the image and the label once and binds their Source and Text to this control's Icon and
 * Text properties. SetControls then replaces the row or column definitions and moves both children
 * into cells. The two children are never recreated; only the grid definitions and cell positions
 * change.
 */
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Controls
{
    public class ControlPanelButton : Grid
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(ControlPanelButton), null,
                BindingMode.OneWay);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ControlPanelButton), null, BindingMode.OneWay);

        /// <summary>
        /// A change of this value lays out the grid again through SetControls; the constructor has
        /// already laid it out for portrait.
        /// </summary>
        public static readonly BindableProperty IsLandscapeProperty =
            BindableProperty.Create(nameof(IsLandscape), typeof(bool), typeof(ControlPanelButton), null,
                BindingMode.OneWay, propertyChanged: IsLandscapePropertyChanged);

        private FFImageLoading.Forms.CachedImage _icon;
        private Label _text;

        private static void IsLandscapePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is ControlPanelButton controlPanelButton && newvalue is bool isLandscape)
            {
                controlPanelButton.SetControls(isLandscape);
            }
        }

        public ControlPanelButton()
        {
            // The children must exist before SetControls, which places them in grid cells.
            InitControls();
            SetControls(false);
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

        public bool IsLandscape
        {
            get => (bool) GetValue(IsLandscapeProperty);
            set => SetValue(IsLandscapeProperty, value);
        }

        private void BuildPortraitGrid()
        {
            // The two star rows split the leftover height, centering a 40-unit icon row and an
            // auto-height text row; no columns are defined, so both children sit in the single
            // implicit column.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition{Height = GridLength.Star},
                new RowDefinition{Height = 40},
                new RowDefinition{Height = GridLength.Auto},
                new RowDefinition{Height = GridLength.Star}
            };

            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        private void BuildLandscapeGrid()
        {
            RowDefinitions = new RowDefinitionCollection();
            // Mirrors the portrait layout along columns: star columns at both ends center a
            // 40-unit icon column and an auto-width text column.
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{Width = GridLength.Star},
                new ColumnDefinition{Width = 40},
                new ColumnDefinition{Width = GridLength.Auto},
                new ColumnDefinition{Width = GridLength.Star}
            };
        }

        private void SetControls(bool isLandscape)
        {
            if (isLandscape)
            {
                BuildLandscapeGrid();
                // Row is reset to 0 because portrait put the icon in row 1, which does not exist
                // in this layout.
                Grid.SetColumn(_icon, 1);
                Grid.SetRow(_icon, 0);

                Grid.SetColumn(_text, 2);
                Grid.SetRow(_text, 0);
            }
            else
            {
                BuildPortraitGrid();
                // Column 0 undoes the landscape column index; portrait puts the icon in row 1 and
                // the text in row 2, between the star rows.
                Grid.SetColumn(_icon, 0);
                Grid.SetRow(_icon, 1);

                Grid.SetColumn(_text, 0);
                Grid.SetRow(_text, 2);

            }
        }

        private void InitControls()
        {
            // Aspect fit keeps the whole icon visible inside the 40-unit row or column it is
            // placed in.
            _icon = new FFImageLoading.Forms.CachedImage()
            {
                Aspect = Aspect.AspectFit,
                DownsampleHeight = 145,
                DownsampleToViewSize = true
            };

            // Binding to this control, not to its BindingContext, makes the image follow the Icon
            // property whatever the page's context is.
            _icon.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding()
            {
                Source = this,
                Path = IconProperty.PropertyName
            });

            Children.Add(_icon);

            _text = new Label()
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label))
            };

            _text.SetBinding(Label.TextProperty, new Binding() {Source = this, Path = TextProperty.PropertyName});
            Children.Add(_text);

        }
    }
}
