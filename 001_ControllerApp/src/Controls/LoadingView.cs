/*
 * Shows only an activity indicator styled by the app's LoadingStyle resource.
 */
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class LoadingView : ContentView
    {
        public LoadingView()
        {
            var indicator = new ActivityIndicator();
            indicator.Style = Application.Current.Resources["LoadingStyle"] as Style;
            Content = indicator;
        }
    }
}
