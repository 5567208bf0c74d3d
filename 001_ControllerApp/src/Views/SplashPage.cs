/*
 * Builds a splash screen in code: a centered, aspect-fit cached logo, plus a loading spinner near
 * the bottom when the app resources define a LoadingStyle.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ControllerApp.Views
{
    public class SplashPage : ContentPage
    {
        public SplashPage()
        {
            Grid layout = new Grid();
            layout.Children.Add(new CachedImage()
            {
                Source = Helpers.ImageNameHelper.SplashLogo,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit
            });
            // The spinner is optional; this check avoids the resource indexer throwing for a
            // missing key.
            if (Application.Current.Resources.ContainsKey("LoadingStyle"))
            {
                // Both children share the grid's single cell, so the spinner overlays the logo,
                // sitting 55 units above the bottom edge.
                layout.Children.Add(new ActivityIndicator
                {
                    Style = Application.Current.Resources["LoadingStyle"] as Style,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 55)
                });
            }
            Content = layout;
        }
    }
}
