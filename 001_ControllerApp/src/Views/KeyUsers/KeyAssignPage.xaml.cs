/*
 * Xamarin.Forms page whose constructor only builds its content from its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.KeyUsers
{
    public partial class KeyAssignPage : ContentPage
    {
        public KeyAssignPage()
        {
            InitializeComponent();
        }
    }
}
