using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.Controls.RadioButton
{
	/// <summary>
	/// Radio button definition; the platform renderer draws it and writes taps back to Checked.
	/// </summary>
	public class RadioButton : View
	{
		public static readonly BindableProperty CheckedProperty =
			BindableProperty.Create(nameof(Checked), typeof(bool), typeof(RadioButton), false, propertyChanged: OnCheckedPropertyChanged);

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null);

		/// <summary>
		/// Default means no override: the renderer keeps the platform text colour.
		/// </summary>
		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default);

		/// <summary>
		/// Left at default(Color), the renderer keeps the platform tint.
		/// </summary>
		public static readonly BindableProperty IconColorProperty =
			BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(RadioButton), default(Color));

		public static readonly BindableProperty IconSizeProperty =
			BindableProperty.Create(nameof(IconSize), typeof(float), typeof(RadioButton), default(float));

		/// <summary>
		/// Raised with the new state whenever Checked changes.
		/// </summary>
		public event EventHandler<EventArg<bool>> CheckedChanged;

		/// <summary>
		/// Position in a BindableRadioGroup's ItemsSource; it hides Element.Id.
		/// </summary>
		public new int Id { get; set; }

		/// <summary>
		/// The value a BindableRadioGroup reports as selected for this button.
		/// </summary>
		public object Value { get; set; }

		public bool Checked
		{
			get => (bool)GetValue(CheckedProperty);
			set => SetValue(CheckedProperty, value);
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		public Color IconColor
		{
			get => (Color)GetValue(IconColorProperty);
			set => SetValue(IconColorProperty, value);
		}

		public float IconSize
		{
			get => (float)GetValue(IconSizeProperty);
			set => SetValue(IconSizeProperty, value);
		}

		private static void OnCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var radioButton = (RadioButton)bindable;
			radioButton.CheckedChanged?.Invoke(radioButton, new EventArg<bool>((bool)newValue));
		}
	}
}
