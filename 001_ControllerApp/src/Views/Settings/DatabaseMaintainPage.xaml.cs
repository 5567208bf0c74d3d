/*
 * A Xamarin.Forms page whose constructor builds the layout declared in its markup.
 */
using Xamarin.Forms;

namespace ControllerApp.Views.Settings
{
    public partial class DatabaseMaintainPage : ContentPage
    {
        public DatabaseMaintainPage()
        {
            // This must run first, because the named controls stay null until it does.
            InitializeComponent();
        }
    }
}
