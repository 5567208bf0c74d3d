/*
 * Tabbed page whose title binds to a view-model PageTitle and whose back button is blocked while
 * the current tab is busy.
 */
using ControllerApp.ViewModels.ControlPoint;
using Xamarin.Forms;

namespace ControllerApp.Views
{
    public class StyledTabbedPage : TabbedPage
    {
        public StyledTabbedPage()
            : base()
        {
            this.SetBinding(Page.TitleProperty, new Binding()
            {
                Source = BindingContext,
                Path = nameof(ViewModels.StyledTabbedPageViewModel.PageTitle)
            });
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press handled, which blocks back while busy, and false
            // allows it. Tabs without a CpViewModelBase use the base behavior.
            return (CurrentPage.BindingContext as CpViewModelBase)?.IsBusy ?? base.OnBackButtonPressed();
        }
    }
}
