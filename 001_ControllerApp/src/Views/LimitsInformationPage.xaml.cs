using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.MarkupExtensions;
using ControllerApp.Models;
using ControllerApp.ViewModels;

namespace ControllerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LimitsInformationPage : ContentPage
    {
        /// <summary>
        /// Builds the page from its XAML markup; the constructor itself sets no binding context.
        /// </summary>
        public LimitsInformationPage()
        {
            // Creates the XAML-declared elements, compiled at build time, so it must run before
            // they are accessed.
            InitializeComponent();
        }
    }
}
