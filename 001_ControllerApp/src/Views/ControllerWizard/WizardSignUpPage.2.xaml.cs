using System.Windows.Input;
using ControllerApp.ViewModels.ControllerWizard;
using ControllerSubModule.types;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.ControllerWizard
{
    public partial class WizardSignUpPage : WizardPageBase
    {
        /// <summary>
        /// Builds the page in code rather than loading XAML; all bindings resolve against the
        /// wizard sign-up view model.
        /// </summary>
        public WizardSignUpPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sign-up form hides and the code form shows together, both driven by IsCodeSent.
        /// </summary>
        private void InitializeComponent()
        {
            @this = this;

            HeaderView = new Grid();

            var emailEntry = new Entry { Keyboard = Keyboard.Email };
            emailEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Email));

            PasswordEntry = new Entry { IsPassword = true };
            PasswordEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Password));

            ConfirmPasswordEntry = new Entry { IsPassword = true };
            ConfirmPasswordEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.ConfirmPassword));

            var agreementCheckBox = new CheckBox();
            agreementCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(WizardSignUpPageViewModel.Agreement));

            var sendCodeButton = new Button();
            sendCodeButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SendCodeCommand));

            var signUpForm = new StackLayout();
            var hideWhenCodeSent = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding(nameof(WizardSignUpPageViewModel.IsCodeSent)),
                Value = true
            };
            hideWhenCodeSent.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            signUpForm.Triggers.Add(hideWhenCodeSent);
            signUpForm.Children.Add(emailEntry);
            signUpForm.Children.Add(PasswordEntry);
            signUpForm.Children.Add(ConfirmPasswordEntry);
            signUpForm.Children.Add(agreementCheckBox);
            signUpForm.Children.Add(sendCodeButton);

            var codeForm = new StackLayout();
            codeForm.SetBinding(VisualElement.IsVisibleProperty, nameof(WizardSignUpPageViewModel.IsCodeSent));

            var codeEntry = new Entry { Keyboard = Keyboard.Numeric };
            codeEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Code));

            var sendCodeAgainButton = new Button();
            sendCodeAgainButton.SetBinding(VisualElement.IsVisibleProperty, nameof(WizardSignUpPageViewModel.IsCodeSent));
            sendCodeAgainButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SendCodeAgainCommand));

            var submitButton = new Button();
            submitButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SubmitCommand));

            var cancelCodeButton = new Button();
            cancelCodeButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.CancelCodeCommand));

            codeForm.Children.Add(codeEntry);
            codeForm.Children.Add(sendCodeAgainButton);
            codeForm.Children.Add(submitButton);
            codeForm.Children.Add(cancelCodeButton);

            var cancelButton = new Button();
            cancelButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.CancelCommand));

            var skipButton = new Button();
            skipButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SkipCommand));

            var body = new StackLayout();
            body.Children.Add(signUpForm);
            body.Children.Add(codeForm);
            body.Children.Add(cancelButton);
            body.Children.Add(skipButton);

            BottomView = new WizardBottomView();

            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var scroll = new ScrollView { Content = body };

            root.Children.Add(HeaderView);
            root.Children.Add(scroll);
            root.Children.Add(BottomView);
            Grid.SetRow(HeaderView, 0);
            Grid.SetRow(scroll, 1);
            Grid.SetRow(BottomView, 2);

            Content = root;
        }
    }
}
