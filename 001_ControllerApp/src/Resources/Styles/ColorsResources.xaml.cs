/*
 * Code-behind for a XAML resource dictionary that is compiled ahead of time and loads its entries
 * when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorsResources : ResourceDictionary
    {
        public ColorsResources()
        {
            // Loads the entries declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
