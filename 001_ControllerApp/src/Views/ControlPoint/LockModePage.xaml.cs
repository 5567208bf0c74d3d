/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControlPoint
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LockModePage
    {
        public LockModePage()
        {
            // Builds the controls declared in XAML; without it the page stays empty.
            InitializeComponent();
        }
    }
}
