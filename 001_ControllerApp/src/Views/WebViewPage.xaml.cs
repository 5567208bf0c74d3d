/*
 * Code-built page that shows a WebView whose address and page title come from its Prism view
 * model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism.Mvvm;

namespace ControllerApp.Views
{
    public class WebViewPage : ContentPage
    {
        public WebViewPage()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);

            var webView = new WebView();
            // Source is the BindingContext held at this moment, so later BindingContext changes do
            // not reach these two bindings.
            webView.SetBinding(WebView.SourceProperty, new Binding { Source = BindingContext, Path = "WebSource" });
            this.SetBinding(Page.TitleProperty, new Binding { Source = BindingContext, Path = "PageTitle" });
            this.Content = webView;
        }
    }
}
