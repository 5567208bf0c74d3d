/*
 * Plain content page for report results; its constructor only loads the page's XAML.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;



namespace ControllerApp.Views.Reports

{

    public partial class ReportsResultPage : ContentPage

    {

        public ReportsResultPage()

        {

            InitializeComponent();

        }

    }

}
