/*
 * Shows a spinner above a caption, centred in a column over a tinted background, and binds its own
 * visibility to an IsBusy property.
 */
using ControllerApp.Resources;
using Prism;
using Xamarin.Forms;

namespace ControllerApp.Controls
{
	public class LoadingOverlay : FlexLayout
	{
		public static readonly BindableProperty LoadingTextProperty = BindableProperty.Create(
			nameof(LoadingText),
			typeof(string),
			typeof(LoadingOverlay),
			AppResource.Loading,
			BindingMode.OneWay
		);

		public string LoadingText
		{
			get => (string) GetValue(LoadingTextProperty);
			set => SetValue(LoadingTextProperty, value);
		}

		public LoadingOverlay()
		{
			BackgroundColor = Color.FromHex("#C0000000");
			AlignItems = FlexAlignItems.Center;
			JustifyContent = FlexJustify.Center;
			Direction = FlexDirection.Column;
			Padding = 25;	
			
			// Source is read here, at construction, so it is whatever BindingContext holds at that
			// moment, not any later one.
			SetBinding(IsVisibleProperty, new Binding {Source = BindingContext, Path = "IsBusy"});

			var activityIndicator = new ActivityIndicator
			{
				Style = Application.Current.Resources["LoadingStyle"] as Style,
			};

			var label = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(25, 5),
			};

			// The caption falls back to the Loading resource when LoadingText is null or the
			// binding cannot resolve.
			label.SetBinding(Label.TextProperty, new Binding {
				Source = this,
				Path = LoadingTextProperty.PropertyName,
				FallbackValue = AppResource.Loading,
				TargetNullValue = AppResource.Loading
			});

			
			Children.Add(activityIndicator);
			Children.Add(label);
		}
	}
}
