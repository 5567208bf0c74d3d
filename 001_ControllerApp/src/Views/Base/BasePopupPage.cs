/*
 * Base for popups whose background tap closes the popup only while the bound IsBusy is false.
 */
using ControllerApp.ViewModels.Base;
using Rg.Plugins.Popup.Pages;
using XamBasePacket.Converters;
using Xamarin.Forms;

namespace ControllerApp.Views.Base
{
    public class BasePopupPage : PopupPage
    {
        public BasePopupPage()
        {
            this.SetBinding(CloseWhenBackgroundIsClickedProperty, new Binding("IsBusy", converter: new InverseBooleanConverter()));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so an EvvirenViewModelBase context blocks it
            // exactly when BackButtonBlocked is true.
            return this.BindingContext is EvvirenViewModelBase viewModel ? viewModel.BackButtonBlocked : base.OnBackButtonPressed();
        }
    }
}
