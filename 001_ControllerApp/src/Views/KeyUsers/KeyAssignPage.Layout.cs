/*
 * Builds KeyAssignPage's layout in code as one scrolling column of code, RFID, PIN and video
 * identification sections, each led by a help button. Every binding names a KeyAssignPageViewModel
 * member and resolves against the page's binding context. The card switch swaps the serial number
 * entry for the facility and card number entries.
 */
using ControllerApp.Models;
using ControllerApp.ViewModels.KeyUsers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.KeyUsers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KeyAssignPage : ContentPage
    {
        /// <summary>
        /// Facility and card number show only while IsCardCode is true; the serial number hides
        /// then.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(KeyAssignPageViewModel.UserTitle));

            var codeHelpButton = CreateHelpButton();
            var codeAssignedCheckBox = CreateAssignedCheckBox(nameof(KeyAssignPageViewModel.CodeAssigned));
            var controlPointPicker = new Picker { ItemDisplayBinding = new Binding(nameof(ControlPointVm.Name)) };
            controlPointPicker.SetBinding(Picker.ItemsSourceProperty, nameof(KeyAssignPageViewModel.PickerItems));
            controlPointPicker.SetBinding(Picker.SelectedItemProperty, nameof(KeyAssignPageViewModel.SelectedPickerItem));
            var assignCodeButton = new Button { Text = "Code aufbuchen" };
            assignCodeButton.SetBinding(Button.CommandParameterProperty, nameof(KeyAssignPageViewModel.KeyType));
            assignCodeButton.SetBinding(Button.CommandProperty, nameof(KeyAssignPageViewModel.AssignCodeCommand));

            var rfidHelpButton = CreateHelpButton();
            var cardCodeSwitch = new Switch();
            cardCodeSwitch.SetBinding(Switch.IsToggledProperty, nameof(KeyAssignPageViewModel.IsCardCode));
            var serialNumberEntry = new Entry { Placeholder = "Seriennummer" };
            serialNumberEntry.Triggers.Add(new DataTrigger(typeof(Entry))
            {
                Binding = new Binding(nameof(KeyAssignPageViewModel.IsCardCode)),
                Value = true,
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });
            serialNumberEntry.SetBinding(Entry.TextProperty, nameof(KeyAssignPageViewModel.SerialNumber));
            var facilityEntry = new Entry { Placeholder = "Facility", Keyboard = Keyboard.Numeric };
            facilityEntry.SetBinding(IsVisibleProperty, nameof(KeyAssignPageViewModel.IsCardCode));
            var cardNumberEntry = new Entry { Placeholder = "Kartennummer", Keyboard = Keyboard.Numeric };
            cardNumberEntry.SetBinding(IsVisibleProperty, nameof(KeyAssignPageViewModel.IsCardCode));
            facilityEntry.SetBinding(Entry.TextProperty, nameof(KeyAssignPageViewModel.Facility));
            cardNumberEntry.SetBinding(Entry.TextProperty, nameof(KeyAssignPageViewModel.CardNumber));
            var manualRfidButton = new Button { Text = "RFID-Schlüssel aufbuchen" };
            manualRfidButton.SetBinding(Button.CommandProperty, nameof(KeyAssignPageViewModel.ManualRfidCommand));

            var pincodeHelpButton = CreateHelpButton();
            var pincodeAssignedCheckBox = CreateAssignedCheckBox(nameof(KeyAssignPageViewModel.PincodeAssigned));
            var pincodeEntry = new Entry { Placeholder = "PIN-Code", Keyboard = Keyboard.Numeric };
            pincodeEntry.SetBinding(Entry.TextProperty, nameof(KeyAssignPageViewModel.Pincode));
            var assignPinCodeButton = new Button { Text = "PIN-Code aufbuchen" };
            assignPinCodeButton.SetBinding(Button.CommandProperty, nameof(KeyAssignPageViewModel.AssignPinCodeCommand));

            var viKeyHelpButton = CreateHelpButton();
            var assignViKeyButton = new Button { Text = "Video Identifikation aufbuchen" };
            assignViKeyButton.SetBinding(Button.CommandProperty, nameof(KeyAssignPageViewModel.AssignViKeyCommand));
            var viKeyAssignedCheckBox = CreateAssignedCheckBox(nameof(KeyAssignPageViewModel.ViKeyAssigned));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 10,
                    Children =
                    {
                        codeHelpButton,
                        codeAssignedCheckBox,
                        controlPointPicker,
                        assignCodeButton,
                        rfidHelpButton,
                        cardCodeSwitch,
                        serialNumberEntry,
                        facilityEntry,
                        cardNumberEntry,
                        manualRfidButton,
                        pincodeHelpButton,
                        pincodeAssignedCheckBox,
                        pincodeEntry,
                        assignPinCodeButton,
                        viKeyHelpButton,
                        assignViKeyButton,
                        viKeyAssignedCheckBox
                    }
                }
            };
        }

        /// <summary>
        /// Each call makes a new button, because a view can sit in only one layout.
        /// </summary>
        private static Button CreateHelpButton()
        {
            var button = new Button { Text = "Hilfe" };
            // All four help buttons bind the same HelpCommand and pass no parameter.
            button.SetBinding(Button.CommandProperty, nameof(KeyAssignPageViewModel.HelpCommand));
            return button;
        }

        /// <summary>
        /// The check box is disabled, so it only shows the bound assigned state and the user cannot
        /// toggle it.
        /// </summary>
        private static CheckBox CreateAssignedCheckBox(string path)
        {
            var checkBox = new CheckBox { IsEnabled = false };
            checkBox.SetBinding(CheckBox.IsCheckedProperty, path);
            return checkBox;
        }
    }
}
