/*
 * A modal loading popup that shows a spinner and, optionally, a percentage label over a
 * translucent backdrop. The constructor builds the layout once. PercentIndication shows or hides
 * the label and, on Android, resizes the spinner. SendProgressUpdated updates the label text from
 * any thread. Taps on the backdrop and the back button are consumed, so the user cannot close the
 * popup that way.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace ControllerApp.Views.Popups
{
    public class LoadingPopup : PopupPage
    {
        private readonly Label _percentLabel;
        private readonly ActivityIndicator _activityIndicator;

        private bool _percentIndication;
        public bool PercentIndication
        {
            get => _percentIndication;
            set
            {
                _percentIndication = value;

                _percentLabel.IsVisible = _percentIndication;
                // The spinner exists only when the "LoadingStyle" resource was found, so this null
                // check is needed. Android puts both views in one Grid cell, so the larger 100
                // size leaves room for the overlaid percentage text.
                if (Device.RuntimePlatform == "Android" && _activityIndicator != null)
                {
                    if (_percentIndication)
                    {
                        _activityIndicator.WidthRequest  = 100;
                        _activityIndicator.HeightRequest = 100;
                    }
                    else
                    {
                        _activityIndicator.WidthRequest  = 70;
                        _activityIndicator.HeightRequest = 70;
                    }
                }
            }
        }

        public LoadingPopup()
        {
            Layout<View> container;

            // A Grid with no rows or columns overlays the label on the spinner. A StackLayout
            // instead places the label below it.
            if (Device.RuntimePlatform == "Android")
            {
                container = new Grid
                {
                    BackgroundColor   = Color.Transparent,
                    VerticalOptions   = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
            }
            else
            {
                container = new StackLayout
                {
                    BackgroundColor   = Color.Transparent,
                    VerticalOptions   = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
            }

            // Without this resource the popup shows only the label. Setting BindingContext to this
            // page lets bindings in the style resolve against it, such as IsBusy, which is set
            // below.
            if (Application.Current.Resources.ContainsKey("LoadingStyle"))
            {
                _activityIndicator = new ActivityIndicator
                {
                    Style       = Application.Current.Resources["LoadingStyle"] as Style,
                    BindingContext = this
                };

                container.Children.Add(_activityIndicator);
            }

            _percentLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment   = TextAlignment.Center,
                FontSize                = Device.GetNamedSize(Device.RuntimePlatform == "Android" ? NamedSize.Large : NamedSize.Small, typeof(Label)),
                TextColor               = Color.White,
                Text                    = "0%",
                IsVisible               = PercentIndication
            };

            container.Children.Add(_percentLabel);

            Content = container;

            BackgroundColor = Color.FromHex("#60000000");
            IsBusy          = true;
        }

        public void SendProgressUpdated(int progress)
        {
            // Values above 100 are dropped, so 101 keeps the previous text. All lower values,
            // including negatives, are shown as given.
            if (progress > 100 ||
                _percentLabel == null)
            {
                return;
            }

            // The text change is queued on the UI thread and is not awaited.
            Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
            {
                _percentLabel.Text = $"{progress}%";
            });
        }

        protected override bool OnBackgroundClicked()
            => false;

        protected override bool OnBackButtonPressed()
            => true;
    }
}
