/*
 * Builds the sign-up wizard page in code. It loads the wizard styles, then stacks a header, an
 * email-and-password form and a confirmation-code form, with both forms in the same grid row, and
 * a bottom bar with Cancel and Skip. The view model's IsCodeSent picks which form fades in, since
 * one fade behavior binds it inverted. Every style and converter comes through GetResource, so the
 * styles dictionary is loaded before any lookup.
 */
namespace ControllerApp.Views.ControllerWizard
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using ControllerApp.Behaviors;
    using ControllerApp.Controls;
    using ControllerApp.Resources;
    using ControllerApp.ViewModels.ControllerWizard;
    using Xamarin.Forms;

    public partial class WizardSignUpPage : global::ControllerApp.Views.ControllerWizard.WizardPageBase
    {
        private global::Xamarin.Forms.Grid HeaderView;

        private global::Xamarin.Forms.Entry PasswordEntry;

        private global::Xamarin.Forms.Entry ConfirmPasswordEntry;

        private global::ControllerApp.Views.ControllerWizard.WizardBottomView BottomView;

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            var stylesSource = new Uri("/Resources/Styles/WizardStyles.xaml;assembly=ControllerApp", UriKind.RelativeOrAbsolute);
            resources.SetAndLoadSource(stylesSource, "Resources/Styles/WizardStyles.xaml", typeof(WizardSignUpPage).GetTypeInfo().Assembly, null);
            resources.Source = stylesSource;

            Style = (Style)GetResource("WizardPageStyle");

            var rootGrid = new Grid
            {
                Style = (Style)GetResource("WizardContainerStyle"),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var scrollView = new ScrollView();
            Grid.SetColumn(scrollView, 0);
            Grid.SetColumnSpan(scrollView, 2);
            scrollView.Style = (Style)GetResource("WizardScrollStyle");

            var contentGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 15 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 15 }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = 10 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 10 }
                }
            };

            // Header
            HeaderView = new Grid();
            HeaderView.SetOnAppTheme(VisualElement.BackgroundColorProperty, GetResource("BackgroundColorLight"), GetResource("BackgroundColorDark"));
            Grid.SetRow(HeaderView, 0);
            Grid.SetColumn(HeaderView, 0);
            Grid.SetColumnSpan(HeaderView, 3);
            HeaderView.RowSpacing = 0;
            HeaderView.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto }
            };

            var headerSeparator = CreateSeparator();
            Grid.SetRow(headerSeparator, 1);
            HeaderView.Children.Add(headerSeparator);

            var titleLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(10, 10, 10, 0)
            };
            Grid.SetRow(titleLabel, 0);
            titleLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = AppResource.EVVIRENWizard, Style = (Style)GetResource("WizardTitleStyle") },
                    new Span { Text = Environment.NewLine },
                    new Span { Text = AppResource.WizardQuickStartTitle, Style = (Style)GetResource("WizardSubtitleStyle") },
                    new Span { Text = Environment.NewLine }
                }
            };
            HeaderView.Children.Add(titleLabel);

            var descriptionLabel = new Label
            {
                Text = AppResource.WizardQuickStartDescription,
                Margin = new Thickness(10, 0, 10, 10)
            };
            Grid.SetRow(descriptionLabel, 1);
            HeaderView.Children.Add(descriptionLabel);
            contentGrid.Children.Add(HeaderView);

            var signUpTextLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Text = AppResource.WizardSignUpText
            };
            Grid.SetColumn(signUpTextLabel, 1);
            Grid.SetRow(signUpTextLabel, 2);
            contentGrid.Children.Add(signUpTextLabel);

            // Sign-up form
            var signUpPanel = new StackLayout { Spacing = 0 };
            Grid.SetRow(signUpPanel, 3);
            Grid.SetColumn(signUpPanel, 0);
            Grid.SetColumnSpan(signUpPanel, 3);

            var signUpFade = new FadeBehavior();
            signUpFade.SetBinding(FadeBehavior.IsShownProperty, new Binding(nameof(WizardSignUpPageViewModel.IsCodeSent), converter: (IValueConverter)GetResource("InverseBooleanConverter")));
            signUpFade.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            signUpPanel.Behaviors.Add(signUpFade);

            signUpPanel.Children.Add(new Label
            {
                Style = (Style)GetResource("GroupLabelStyle"),
                Text = AppResource.CloudAccount
            });

            var emailContainer = new Grid
            {
                Style = (Style)GetResource("EntryContainer"),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var emailEntry = new Entry();
            emailEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Email));
            emailEntry.Placeholder = AppResource.Email;
            emailEntry.Keyboard = Keyboard.Email;
            emailEntry.Style = (Style)GetResource("DefaultEntry");
            Grid.SetColumn(emailEntry, 0);
            emailContainer.Children.Add(emailEntry);
            signUpPanel.Children.Add(emailContainer);

            signUpPanel.Children.Add(CreateSeparator());

            var passwordContainer = CreatePasswordContainer();
            PasswordEntry = new Entry();
            PasswordEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Password));
            PasswordEntry.Placeholder = AppResource.Password;
            PasswordEntry.Style = (Style)GetResource("DefaultEntry");
            PasswordEntry.IsPassword = true;
            Grid.SetColumn(PasswordEntry, 0);
            passwordContainer.Children.Add(PasswordEntry);
            passwordContainer.Children.Add(CreateEyeButton(PasswordEntry));
            signUpPanel.Children.Add(passwordContainer);

            signUpPanel.Children.Add(CreateSeparator());

            var confirmPasswordContainer = CreatePasswordContainer();
            ConfirmPasswordEntry = new Entry();
            ConfirmPasswordEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.ConfirmPassword));
            ConfirmPasswordEntry.Placeholder = AppResource.ConfirmPassword;
            ConfirmPasswordEntry.Style = (Style)GetResource("DefaultEntry");
            ConfirmPasswordEntry.IsPassword = true;
            Grid.SetColumn(ConfirmPasswordEntry, 0);
            confirmPasswordContainer.Children.Add(ConfirmPasswordEntry);
            confirmPasswordContainer.Children.Add(CreateEyeButton(ConfirmPasswordEntry));
            signUpPanel.Children.Add(confirmPasswordContainer);

            signUpPanel.Children.Add(CreateSeparator());

            var agreementPanel = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                Margin = new Thickness(10, 10)
            };
            var agreementCheckBox = new Xamarin.Forms.CheckBox();
            agreementCheckBox.SetBinding(Xamarin.Forms.CheckBox.IsCheckedProperty, nameof(WizardSignUpPageViewModel.Agreement));
            agreementPanel.Children.Add(agreementCheckBox);
            agreementPanel.Children.Add(new Label
            {
                Text = AppResource.RegisterPrivacy,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            });
            signUpPanel.Children.Add(agreementPanel);

            signUpPanel.Children.Add(new Label
            {
                Style = (Style)GetResource("ErrorStyle"),
                Margin = new Thickness(10, 0)
            });

            var sendButton = new Button
            {
                Style = (Style)GetResource("DefaultButton"),
                Text = AppResource.Send
            };
            sendButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SendCodeCommand));
            sendButton.Margin = new Thickness(10);
            signUpPanel.Children.Add(sendButton);
            contentGrid.Children.Add(signUpPanel);

            // Confirmation code
            var codePanel = new StackLayout
            {
                Spacing = 0,
                IsVisible = false
            };
            Grid.SetRow(codePanel, 3);
            Grid.SetColumn(codePanel, 0);
            Grid.SetColumnSpan(codePanel, 3);

            var codeFade = new FadeBehavior();
            codeFade.SetBinding(FadeBehavior.IsShownProperty, nameof(WizardSignUpPageViewModel.IsCodeSent));
            codeFade.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindingContext), source: this));
            codePanel.Behaviors.Add(codeFade);

            codePanel.Children.Add(new Label
            {
                Text = AppResource.ConfirmationCodeTitle,
                Style = (Style)GetResource("GroupLabelStyle")
            });

            var codeContainer = new Grid
            {
                Style = (Style)GetResource("EntryContainer"),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            var codeEntry = new Entry
            {
                Placeholder = AppResource.CodeFromEmail,
                Style = (Style)GetResource("DefaultEntry")
            };
            codeEntry.SetBinding(Entry.TextProperty, nameof(WizardSignUpPageViewModel.Code));
            codeContainer.Children.Add(codeEntry);
            codePanel.Children.Add(codeContainer);

            var sendAgainLabel = new Label
            {
                Text = AppResource.SendCodeAgain,
                Margin = new Thickness(30, 3),
                HorizontalOptions = LayoutOptions.End
            };
            sendAgainLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(WizardSignUpPageViewModel.IsCodeSent));
            var sendAgainTap = new TapGestureRecognizer();
            sendAgainTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(WizardSignUpPageViewModel.SendCodeAgainCommand));
            sendAgainLabel.GestureRecognizers.Add(sendAgainTap);
            codePanel.Children.Add(sendAgainLabel);

            var submitButton = new Button
            {
                Style = (Style)GetResource("DefaultButton"),
                Text = AppResource.Ok
            };
            submitButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.SubmitCommand));
            submitButton.Margin = new Thickness(10, 10, 10, 5);
            codePanel.Children.Add(submitButton);

            var backButton = new Button
            {
                Style = (Style)GetResource("RevertedDefaultButton"),
                Text = AppResource.Back
            };
            backButton.SetBinding(Button.CommandProperty, nameof(WizardSignUpPageViewModel.CancelCodeCommand));
            backButton.Margin = new Thickness(10, 5, 10, 10);
            codePanel.Children.Add(backButton);
            contentGrid.Children.Add(codePanel);

            scrollView.Content = contentGrid;
            rootGrid.Children.Add(scrollView);

            // Bottom bar
            BottomView = new WizardBottomView();
            Grid.SetRow(BottomView, 1);
            Grid.SetColumn(BottomView, 0);
            Grid.SetColumnSpan(BottomView, 2);
            BottomView.SetValue(WizardBottomView.LeftTextProperty, AppResource.Cancel);
            BottomView.SetBinding(WizardBottomView.LeftCommandProperty, nameof(WizardSignUpPageViewModel.CancelCommand));
            BottomView.SetValue(WizardBottomView.RightTextProperty, AppResource.Skip);
            BottomView.SetBinding(WizardBottomView.RightCommandProperty, nameof(WizardSignUpPageViewModel.SkipCommand));
            rootGrid.Children.Add(BottomView);

            SetValue(ContentPage.ContentProperty, rootGrid);
        }

        private BoxView CreateSeparator()
        {
            return new BoxView { Style = (Style)GetResource("Separator") };
        }

        private Grid CreatePasswordContainer()
        {
            return new Grid
            {
                Style = (Style)GetResource("EntryContainer"),
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 24 }
                }
            };
        }

        /// <summary>
        /// The eye button's IsPassword follows the given entry, and it goes in the 24-wide second
        /// column that CreatePasswordContainer provides.
        /// </summary>
        private EyePasswordButton CreateEyeButton(Entry passwordEntry)
        {
            var eyeButton = new EyePasswordButton();
            eyeButton.SetBinding(EyePasswordButton.IsPasswordProperty, new Binding(nameof(Entry.IsPassword), source: passwordEntry));
            eyeButton.SetOnAppTheme(EyePasswordButton.ColorProperty, GetResource("AccentColorLight"), GetResource("AccentColorDark"));
            Grid.SetColumn(eyeButton, 1);
            return eyeButton;
        }

        /// <summary>
        /// Looks in the page's own dictionary first, then the application's, and throws if neither
        /// has the key.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
