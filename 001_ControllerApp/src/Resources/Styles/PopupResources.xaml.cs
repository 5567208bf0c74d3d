/*
 * Resource dictionary whose entries are defined in XAML compiled at build time, loaded on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupResources : ResourceDictionary
    {
        public PopupResources()
        {
            // Without this call the dictionary stays empty of its XAML-declared resources.
            InitializeComponent();
        }
    }
}
