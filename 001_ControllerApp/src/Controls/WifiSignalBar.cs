using Xamarin.Forms;

namespace ControllerApp.Controls
{
	/// <summary>
	/// Wifi signal bar.
	/// </summary>
	public class WifiSignalBar : Xamarin.Forms.ProgressBar
	{
		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0 and 0.3.
		/// </summary>
		public static readonly BindableProperty LowColorProperty =
			BindableProperty.Create(
				nameof(LowColor),
				typeof(Color),
				typeof(WifiSignalBar),
				Color.FromHex("#FC3A3A"),
				propertyChanged: (bindable, value, newValue) =>
					(bindable as WifiSignalBar)?.HandleColors());

		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0.3 and 0.65.
		/// </summary>
		public static readonly BindableProperty MediumColorProperty =
			BindableProperty.Create(
				nameof(MediumColor),
				typeof(Color),
				typeof(WifiSignalBar),
				Color.FromHex("#F9DB65"),
				propertyChanged: (bindable, value, newValue) =>
					(bindable as WifiSignalBar)?.HandleColors());

		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0.65 and 1.0.
		/// </summary>
		public static readonly BindableProperty HighColorProperty =
			BindableProperty.Create(
				nameof(HighColor),
				typeof(Color),
				typeof(WifiSignalBar),
				Color.FromHex("#37C765"),
				propertyChanged: (bindable, value, newValue) =>
					(bindable as WifiSignalBar)?.HandleColors());

		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0 and 0.3.
		/// </summary>
		/// <value>The color of the low.</value>
		public Color LowColor
		{
			get => (Color)GetValue(LowColorProperty);
			set => SetValue(LowColorProperty, value);
		}

		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0.3 and 0.65.
		/// </summary>
		/// <value>The color of the medium.</value>
		public Color MediumColor
		{
			get => (Color)GetValue(MediumColorProperty);
			set => SetValue(MediumColorProperty, value);
		}

		/// <summary>
		/// You can use this property to define the color that will be 
		/// displayed when the progress is between 0.65 and 1.0.
		/// </summary>
		/// <value>The color of the high.</value>
		public Color HighColor
		{
			get => (Color)GetValue(HighColorProperty);
			set => SetValue(HighColorProperty, value);
		}

		/// <summary>
		/// Handles when property of a control has already changed.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		protected override void OnPropertyChanged(string propertyName = null)
		{
			// Inherit value
			base.OnPropertyChanged(propertyName);

			// The colour is recalculated whenever Progress changes, and also when any of the three
			// colours changes through their property callbacks.
			if (propertyName == ProgressProperty.PropertyName)
			{
				this.HandleColors();
			}
		}

		/// <summary>
		/// Assigns the color of the progress.
		/// </summary>
		private void HandleColors()
		{
			// Thresholds are half-open: 0.3 already counts as medium and 0.65 as high, so a
			// progress of 0.2 gives LowColor, 0.5 MediumColor and 0.8 HighColor.
			if (Progress < 0.3)
			{
				this.ProgressColor = LowColor;
				return;
			}

			if (Progress < 0.65)
			{
				this.ProgressColor = MediumColor;
				return;
			}

			this.ProgressColor = HighColor;
		}
	}
}
