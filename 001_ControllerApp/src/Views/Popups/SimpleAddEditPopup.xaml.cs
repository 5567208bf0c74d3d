/*
 * Popup page whose content comes from compiled XAML; constructing it only builds that content.
 */
namespace ControllerApp.Views.Popups 
{ 
    using Xamarin.Forms; 
    using Xamarin.Forms.Xaml; 
     
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimpleAddEditPopup : global::ControllerApp.Views.Base.BasePopupPage 
    {
        public SimpleAddEditPopup()
        {
            // Builds the XAML-declared elements; without this call the popup shows nothing.
            this.InitializeComponent();
        }
    } 
}
