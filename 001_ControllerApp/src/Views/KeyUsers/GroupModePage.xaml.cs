/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML and compiled at build time.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.KeyUsers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupModePage : ContentPage
    {
        public GroupModePage()
        {
            // Builds the page from its XAML; named elements stay unset until this call runs.
            InitializeComponent();

        }
    }
}
