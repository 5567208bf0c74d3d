/*
 * Shows the connection state as a colored strip with centered text, plus a spinner while a
 * connection is loading. Changing ConnectionState calls HandleState, which sets the background
 * color and the label text, while IsConnectionLoading drives the spinner through bindings. The
 * label and the spinner share the grid's single cell, with the spinner aligned to the end.
 */
using ControllerApp.Helpers;
using ControllerApp.Models;
using ControllerApp.Resources;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class StateControl : Grid
    {
        #region Bindables
        public static readonly BindableProperty ConnectionStateProperty = BindableProperty.Create("ConnectionState", typeof(ConnectionState), typeof(StateControl), ConnectionState.Offline, propertyChanged: OnStatePropertyChanged);
        public static readonly BindableProperty IsConnectionLoadingProperty = BindableProperty.Create("IsConnectionLoading", typeof(bool), typeof(StateControl));
        #endregion

        /// <summary>
        /// Kept as a field so HandleState can rewrite its text on later state changes.
        /// </summary>
        private readonly Label _stateLabel;

        private static void OnStatePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var stateView = bindable as StateControl;
            // The cast yields null for any other bindable, and the null-conditional call then does
            // nothing.
            stateView?.HandleState();
        }

        public StateControl()
        {
            HeightRequest = 25;

            _stateLabel = new Label
            {
                TextColor = ColorsHelper.PrimaryColor,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            var activity = new ActivityIndicator
            {
                Margin = new Thickness(5,0),
                HorizontalOptions = LayoutOptions.End,
                Color = ColorsHelper.PrimaryColor
            };
            activity.SetBinding(ActivityIndicator.IsRunningProperty, new Binding
            {
                Source = this,
                Path = IsConnectionLoadingProperty.PropertyName
            });

            // Binding IsVisible as well as IsRunning hides the spinner entirely when nothing is
            // loading.
            activity.SetBinding(IsVisibleProperty, new Binding
            {
                Source = this,
                Path = IsConnectionLoadingProperty.PropertyName
            });

            Children.Add(_stateLabel);
            Children.Add(activity);

            // Called directly because the property-changed callback does not run for the default
            // Offline value, so the Offline color and text would otherwise never be applied.
            HandleState();
        }

        private void HandleState()
        {
           switch (ConnectionState)
            {
                // The four online states share the Online color and differ only in their label
                // text.
                case ConnectionState.Network:
                    BackgroundColor = ColorsHelper.Online;
                    _stateLabel.Text = AppResource.NetworkOnline;
                    break;
                case ConnectionState.Offline:
                    BackgroundColor = ColorsHelper.Offline;
                    _stateLabel.Text = AppResource.Offline;
                    break;
                case ConnectionState.Cloud:
                    BackgroundColor = ColorsHelper.Online;
                    _stateLabel.Text = AppResource.CloudOnline;
                    break;
                case ConnectionState.Direct:
                    BackgroundColor = ColorsHelper.Online;
                    _stateLabel.Text = AppResource.DirectOnline;
                    break;
                case ConnectionState.P485:
                    BackgroundColor = ColorsHelper.Online;
                    _stateLabel.Text = AppResource.P485Online;
                    break;
                // Any other enum value returns without changes, keeping the previous color and
                // text.
                default:
                    return;
            }
       }

        public ConnectionState ConnectionState
        {
            get => (ConnectionState)GetValue(ConnectionStateProperty);
            set => SetValue(ConnectionStateProperty, value);
        }

        public bool IsConnectionLoading
        {
            get => (bool) GetValue(IsConnectionLoadingProperty);
            set => SetValue(IsConnectionLoadingProperty, value);
        }
    }
}
