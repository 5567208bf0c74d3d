/*
 * Code-behind for a popup page derived from BasePopupPage, with its layout declared in compiled
 * XAML.
 */
using ControllerApp.Views.Base;

using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoActionPopup : BasePopupPage
    {
        public InfoActionPopup()
        {
            // Builds the controls declared in the XAML; without this call the popup shows none of
            // them.
            InitializeComponent();
        }
    }
}
