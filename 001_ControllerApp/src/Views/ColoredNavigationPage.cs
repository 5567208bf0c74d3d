using ControllerApp.Helpers;
using Xamarin.Forms;

namespace ControllerApp.Views
{
    /// <summary>
    /// The app's navigation page, registered as "NavigationPage": its bar takes the app palette.
    /// </summary>
    public class ColoredNavigationPage : NavigationPage
    {
        public ColoredNavigationPage()
        {
            BarBackgroundColor = ColorsHelper.MainColor;
            BarTextColor = ColorsHelper.TitleColor;
        }
    }
}
