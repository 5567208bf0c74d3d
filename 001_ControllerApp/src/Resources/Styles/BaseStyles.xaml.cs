/*
 * Backs a XAML resource dictionary whose constructor loads the resources defined in its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Resources.Styles
{
    public partial class BaseStyles : ResourceDictionary
    {
        public BaseStyles() => InitializeComponent();
    }
}
