/*
 * Xamarin.Forms content page whose constructor only loads the layout declared in its XAML.
 */
using ControllerApp.Helpers;
using ControllerApp.Resources;
using ControllerApp.ViewModels.AccessRight;

using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.AccessRight;

public partial class KeyAccessBindCPPage : Xamarin.Forms.ContentPage
{
	public KeyAccessBindCPPage()
	{
		// Builds the XAML-declared elements; they don't exist before this call.
		InitializeComponent();
	}
}
