using Xamarin.Forms;

namespace ControllerApp.Views.Groups
{
    public partial class LocationsPage : ContentPage
    {
		public LocationsPage ()
		{
			// Loads the page's layout and controls from its paired XAML markup.
			InitializeComponent ();
		}
    }
}
