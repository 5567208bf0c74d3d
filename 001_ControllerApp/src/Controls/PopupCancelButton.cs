using ControllerApp.Helpers;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    /// <summary>
    /// The close cross in a popup's header; callers bind its Command to the popup's cancel command.
    /// </summary>
    public class PopupCancelButton : ImageButton
    {
        public PopupCancelButton()
        {
            BackgroundColor = Color.Transparent;
            HorizontalOptions = LayoutOptions.End;
            VerticalOptions = LayoutOptions.Center;
            Padding = 0;

            // The dark image is used on the light theme and the plain image on the dark theme, as
            // in HelpPopup.
            var closeSource = new FileImageSource();
            closeSource.SetOnAppTheme(FileImageSource.FileProperty, ImageNameHelper.CloseDark, ImageNameHelper.Close);
            Source = closeSource;
        }
    }
}
