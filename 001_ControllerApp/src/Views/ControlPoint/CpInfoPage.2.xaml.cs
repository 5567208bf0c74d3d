/*
 * Each time the page appears, hides its navigation bar and sets the status bar and view background
 * colors, then runs the base appearing logic.
 */
using ControllerApp.Constants;
using ControllerApp.Models;
using ControllerApp.UserSession;
using ControllerApp.Views.Popup;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XController;

namespace ControllerApp.Views.ControlPoint
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CpInfoPage : ContentPage
    {
        #region -- Overrides --

        /// <summary>
        /// Runs on every appearance, not only the first, so these settings are reapplied whenever
        /// the page is shown again.
        /// </summary>
        protected override void OnAppearing()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            SystemUiService.SetStatusBarColor(ColorConstants.MainGreenColor);
            SystemUiService.ViewBackgroundColor = ColorConstants.GrayColor;

            base.OnAppearing();
        }

        #endregion
    }
}
