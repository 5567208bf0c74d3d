/*
 * Grid-based cell whose layout comes entirely from its compiled XAML.
 */
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuCell : Grid
    {
        public MenuCell()
        {
            // Builds the XAML-defined children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
