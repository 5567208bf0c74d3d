/*
 * Backs a Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
namespace ControllerApp.Views.Authorization {
	public partial class RegisterPage : global::Xamarin.Forms.ContentPage {
		public RegisterPage () => InitializeComponent ();
	}
}
