/*
 * Backs a XAML resource dictionary whose entries come from its paired markup, loaded on
 * construction.
 */
using ControllerApp.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace ControllerApp.Resources.Styles
{
    public partial class WizardStyles : ResourceDictionary
    {
        public WizardStyles()
        {
            // Without this call the dictionary has no entries from its markup.
            InitializeComponent();
        }
    }
}
