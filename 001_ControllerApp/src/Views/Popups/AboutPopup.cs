/*
 * Builds the about popup in code: a styled frame holds a vertical stack of a centered title, a
 * body and a centered footer label. Each label shows formatted text bound to a matching property
 * of the binding context.
 */
using ControllerApp.ViewModels.Popups;

using Rg.Plugins.Popup.Pages;








using Xamarin.Forms;

using Xamarin.Forms.Xaml;



namespace ControllerApp.Views.Popups

{
    public class AboutPopup : PopupPage

    {

        public AboutPopup()

        {

            // The style lookups below search this merged dictionary, so it has to be added before
            // them.
            Resources.MergedDictionaries.Add(new ControllerApp.Resources.Styles.PopupResources());



            var theFrame = new Frame

            {

                Style = Resources["BasicPopupStyle"] as Style,

                Padding = 20

            };



            var theStackLayout = new StackLayout();



            var titleLabel = new Label

            {

                Style = Resources["PopupTitleStyle"] as Style,

                HorizontalTextAlignment = TextAlignment.Center

            };

            // The binding targets FormattedText rather than Text, so the view model can supply
            // spans with mixed styling.
            titleLabel.SetBinding(Label.FormattedTextProperty, new Binding { Source = BindingContext, Path = "FormattedTitle" });

            theStackLayout.Children.Add(titleLabel);



            var bodyLabel = new Label();

            bodyLabel.SetBinding(Label.FormattedTextProperty, new Binding { Source = BindingContext, Path = "FormattedBody" });

            theStackLayout.Children.Add(bodyLabel);



            var footerLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };

            footerLabel.SetBinding(Label.FormattedTextProperty, new Binding { Source = BindingContext, Path = "FormattedFooter" });

            theStackLayout.Children.Add(footerLabel);



            theFrame.Content = theStackLayout;



            Content = theFrame;

        }

    }

}
