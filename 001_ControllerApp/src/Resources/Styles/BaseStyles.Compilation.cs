using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Resources.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseStyles : ResourceDictionary
    {
    }
}
