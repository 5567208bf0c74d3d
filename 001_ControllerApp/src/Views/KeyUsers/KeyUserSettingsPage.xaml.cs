/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.KeyUsers
{
	[SuppressMessage("ReSharper", "RedundantNameQualifier")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KeyUserSettingsPage : ContentPage
	{
		public KeyUserSettingsPage()
		{
			// Builds the controls declared in XAML; they don't exist until this call.
			this.InitializeComponent();
		}
	}
}
