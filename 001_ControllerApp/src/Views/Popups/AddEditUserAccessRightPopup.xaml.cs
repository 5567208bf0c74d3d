/*
 * Code-behind for a popup page whose layout comes from XAML compiled at build time; it only builds
 * that layout.
 */
using ControllerApp.Views.Base;

using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditUserAccessPopup : BasePopupPage
    {
        #region -- Public constructor --

        public AddEditUserAccessPopup()
        {
            // Creates the controls declared in the paired XAML, so named elements exist only after
            // this call.
            InitializeComponent();
        }

        #endregion
    }
}
