/*
 * Builds in code a vertical stack with a time picker for the second period's end time and two
 * command buttons, all bound by property name to the inherited binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.Definitions;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ControllerApp.Models.AccessRight;
using ControllerApp.Resx;
using ControllerApp.ViewModels.AccessRight;


namespace ControllerApp.Views.AccessRight
{
    public partial class EditSchedulePage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext itself, so these bindings resolve only after the view is placed
        /// under an element whose context has these names.
        /// </summary>
        private View CreatePeriodTwoEndTimeAndCommands()
        {
            var periodTwoEndTimePicker = new TimePicker();
            // TwoWay writes picked times back to the view model and also shows its changes.
            periodTwoEndTimePicker.SetBinding(TimePicker.TimeProperty, nameof(EditSchedulePageViewModel.PeriodTwoEndTime), BindingMode.TwoWay);

            var deleteButton = new Button();
            // A bound command also drives the button's enabled state through CanExecute.
            deleteButton.SetBinding(Button.CommandProperty, nameof(EditSchedulePageViewModel.DeleteCommand));

            var allDaysButton = new Button();
            allDaysButton.SetBinding(Button.CommandProperty, nameof(EditSchedulePageViewModel.AllDaysCommand));

            return new StackLayout
            {
                Children = { periodTwoEndTimePicker, deleteButton, allDaysButton }
            };
        }
    }
}
