/*
 * Xamarin.Forms page whose constructor only builds the UI declared in its XAML markup.
 */
using ControllerApp.Entities;
using ControllerApp.Models;
using ControllerApp.ViewModels.ControlPoint;
using Prism;
using Prism.Ioc;
using Xamarin.Forms;

namespace ControllerApp.Views.ControlPoint {
    public partial class CpMainPage : ContentPage {
        public CpMainPage() {
            // Loads the XAML layout; named controls stay null until this call runs.
            InitializeComponent();
        }
    }
}
