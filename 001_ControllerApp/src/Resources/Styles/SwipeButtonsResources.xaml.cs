/*
 * Code-behind for a XAML resource dictionary whose entries load from markup when constructed.
 */
namespace ControllerApp.Resources.Styles
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using ControllerApp.Helpers;


    public partial class SwipeButtonsResources : ResourceDictionary
    {
        public SwipeButtonsResources()
        
        {
            // Without this call the dictionary holds none of its XAML entries.
            InitializeComponent();
        }
    }
}
