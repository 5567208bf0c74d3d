namespace ControllerApp.Controls.RadioButton
{
	/// <summary>
	/// One entry of a BindableRadioGroup's ItemsSource.
	/// </summary>
	public class RadioItem
	{
		public string Text { get; set; }

		public bool IsChecked { get; set; }
	}
}
