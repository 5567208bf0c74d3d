/*
 * Code-behind for a Xamarin.Forms page whose whole layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Groups
{
    public partial class DepartmentsPage : ContentPage
    {
        public DepartmentsPage()
        {
            // Loads the XAML-declared layout and its named controls.
            InitializeComponent();
        }
    }
}
