/*
 * Builds a help popup in code: a header row with a themed help icon, a bound title and a close
 * button, and below it bound formatted text, all inside a scrollable framed card. Title, close
 * command and body all bind to the BindingContext as it is when the constructor runs.
 */
using ControllerApp.Resources.Styles;
using ControllerApp.Views.Base;
using FFImageLoading.Forms;
using ControllerApp.Helpers;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    public class HelpPopup : BasePopupPage
    {
        public HelpPopup()
        {
            CloseWhenBackgroundIsClicked = true;
            // The popup resources must be merged before the next line looks up "BasicPopupStyle".
            Resources.MergedDictionaries.Add(new PopupResources());
            var contentView = new Frame()
            {
                Style = Resources["BasicPopupStyle"] as Style,
                Padding = 20
            };

            var mainGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 35 },
                    new ColumnDefinition()
                }
            };

            var helpSource = new FileImageSource();
            // SetOnAppTheme takes the light value first, so the "Dark" image is shown under the
            // light theme.
            helpSource.SetOnAppTheme(FileImageSource.FileProperty, ImageNameHelper.HelpDark, ImageNameHelper.Help);
            mainGrid.Children.Add(new CachedImage { Source = helpSource }, 0, 0);

            var titleLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
            };
            // With an explicit Source, this binding keeps pointing at the object captured here and
            // does not follow later BindingContext changes.
            titleLabel.SetBinding(Label.TextProperty, new Binding { Source = BindingContext, Path = "Title" });

            var closeSource = new FileImageSource();
            closeSource.SetOnAppTheme(FileImageSource.FileProperty, ImageNameHelper.CloseDark, ImageNameHelper.Close);
            var closeImage = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                Source = closeSource,
                HorizontalOptions = LayoutOptions.End,
                Padding = 0
            };

            mainGrid.Children.Add(titleLabel, 1, 0);
            closeImage.SetBinding(ImageButton.CommandProperty, new Binding { Source = BindingContext, Path = "CloseCommand" });
            // The button shares cell (1, 0) with the title; End alignment puts it at the right
            // edge over the label.
            mainGrid.Children.Add(closeImage, 1, 0);

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(mainGrid);
            var contentLabel = new Label();
            // FormattedText is bound here, so the context's Content must be a FormattedString.
            contentLabel.SetBinding(Label.FormattedTextProperty, new Binding { Source = BindingContext, Path = "Content" });
            stackLayout.Children.Add(contentLabel);
            contentView.Content = new ScrollView { Content = stackLayout };
            Content = contentView;
        }
    }
}
