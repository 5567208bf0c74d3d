using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace ControllerApp.Controls.RadioButton
{
	/// <summary>
	/// Bindable radio group.
	/// </summary>
	public class BindableRadioGroup : StackLayout
	{
		/// <summary>
		/// Gets the items.
		/// </summary>
		/// <value>The items.</value>
		public ObservableCollection<RadioButton> Items;

		/// <summary>
		/// The items source property.
		/// </summary>
		public static BindableProperty ItemsSourceProperty =
			BindableProperty.Create("ItemsSource", typeof(IEnumerable<RadioItem>), typeof(BindableRadioGroup), default(IEnumerable<RadioItem>), BindingMode.OneWay, null, OnItemsSourceChanged);

		/// <summary>
		/// The selected index property.
		/// </summary>
		public static BindableProperty SelectedIndexProperty =
			BindableProperty.Create("SelectedIndex", typeof(int), typeof(BindableRadioGroup), -1, BindingMode.TwoWay, null, OnSelectedIndexChanged);

		/// <summary>
		/// The selected value property.
		/// </summary>
		public static BindableProperty SelectedValueProperty =
			BindableProperty.Create("SelectedValue", typeof(object), typeof(BindableRadioGroup), null, BindingMode.TwoWay, null, OnSelectedItemChanged);

		/// <summary>
		/// The selected values property.
		/// </summary>
		public static BindableProperty SelectedValuesProperty =
			BindableProperty.Create("SelectedValues", typeof(List<object>), typeof(BindableRadioGroup), null, BindingMode.TwoWay, null, OnSelectedValuesChagned);

		/// <summary>
		/// The multiple selection property.
		/// </summary>
		public static BindableProperty MultipleSelectionProperty =
			BindableProperty.Create("MultipleSelection", typeof(bool), typeof(BindableRadioGroup), false, BindingMode.TwoWay);

		/// <summary>
		/// The text color property.
		/// </summary>
		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create(
				nameof(TextColor),
				typeof(Color),
				typeof(BindableRadioGroup),
				Color.Black);

		/// <summary>
		/// Initializes a new instance of the <see cref="BindableRadioGroup"/> class.
		/// </summary>
		public BindableRadioGroup()
		{
			Items = new ObservableCollection<RadioButton>();
			// SelectedValues starts as an empty list so the checked handler can add to it without
			// creating one first.
			SelectedValues = new List<object>();
		}

		/// <summary>
		/// Gets / sets the items source.
		/// </summary>
		/// <value>The items source.</value>
		public IEnumerable<RadioItem> ItemsSource
		{
			get { return (IEnumerable<RadioItem>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Gets / sets a value indicating whether multiple selection is enabled.
		/// </summary>
		/// <value><c>true</c> if multiple selection; otherwise, <c>false</c>.</value>
		public bool MultipleSelection
		{
			get { return (bool)GetValue(MultipleSelectionProperty); }
			set { SetValue(MultipleSelectionProperty, value); }
		}

		/// <summary>
		/// Gets / sets the selected values.
		/// </summary>
		/// <value>The selected values.</value>
		public List<object> SelectedValues
		{
			get { return (List<object>)GetValue(SelectedValuesProperty); }
			set { SetValue(SelectedValuesProperty, value); }
		}

		/// <summary>
		/// Gets / sets the index of the selected.
		/// </summary>
		/// <value>The index of the selected.</value>
		public int SelectedIndex
		{
			get { return (int)GetValue(SelectedIndexProperty); }
			set { SetValue(SelectedIndexProperty, value); }
		}

		/// <summary>
		/// Gets / sets the selected value.
		/// </summary>
		/// <value>The selected value.</value>
		public object SelectedValue
		{
			get { return GetValue(SelectedValueProperty); }
			set { SetValue(SelectedValueProperty, value); }
		}

		/// <summary>
		/// Gets / sets the color of the text.
		/// </summary>
		/// <value>The color of the text.</value>
		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		/// <summary>
		/// Occurs when checked changed.
		/// </summary>
		public event EventHandler<int> CheckedChanged;

		/// <summary>
		/// Called when [checked changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void OnCheckedChanged(object sender, Xamarin.Forms.Internals.EventArg<bool> e)
		{
			try
			{
				if (SelectedValues == null)
				{
					SelectedValues = new List<object>();
				}

				// In single selection only a button becoming checked matters; the unchecks caused
				// by clearing the other buttons return here, which stops the loop from recursing.
				if (!MultipleSelection && !e.Data)
				{
					return;
				}

				var radioButton = sender as RadioButton;
				if (radioButton == null)
				{
					return;
				}

				foreach (var button in Items)
				{
					// With an ItemsSource buttons are matched by the generated Id; without one, by
					// Value, so buttons added directly need distinct, non-null values.
					if (ItemsSource != null ? !radioButton.Id.Equals(button.Id) : !radioButton.Value.Equals(button.Value))
					{
						if (!MultipleSelection)
						{
							// Single selection: every other button is unchecked, which raises this
							// handler again and exits at the early return above.
							button.Checked = false;
						}
					}
					else
					{
						if (MultipleSelection)
						{
							if (e.Data)
							{
								SelectedIndex = radioButton.Id;
								SelectedValue = radioButton.Value;

								// Duplicates are not added, so each value appears in
								// SelectedValues at most once.
								if (!SelectedValues.Contains(SelectedValue))
								{
									SelectedValues.Add(SelectedValue);
									// The list is changed in place, so the same instance stays set
									// and no property change would be raised; it is reported by
									// name here instead.
									OnPropertyChanged("SelectedValues");
								}
							}
							else
							{
								SelectedValues.Remove(radioButton.Value);
								// Unchecking a button in multiple selection clears the single
								// selected index and value, even if other buttons are still
								// checked.
								SelectedIndex = -1;
								SelectedValue = null;

								OnPropertyChanged("SelectedValues");
							}
						}
						else
						{
							SelectedIndex = radioButton.Id;
							SelectedValue = radioButton.Value;
						}

						CheckedChanged?.Invoke(sender, button.Id);
					}
				}
			}
			catch (Exception)
			{
				// Nothing to do...
			}
		}

		/// <summary>
		/// Raised when property of a control has changed selectedindex.
		/// </summary>
		/// <param name="bindable">Bindable.</param>
		/// <param name="oldvalue">Oldvalue.</param>
		/// <param name="newvalue">Newvalue.</param>
		private static void OnSelectedIndexChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			try
			{
				// A null or -1 index returns; no other index changes any buttons.
				if (newvalue == null || (int)newvalue == -1)
				{
					return;
				}
			}
			catch(Exception )
			{
				//ignore
			}
		}

		/// <summary>
		/// Raised when property of a control has changed.
		/// </summary>
		/// <param name="bindable">Bindable control.</param>
		/// <param name="oldvalue">Old value.</param>
		/// <param name="newvalue">New value.</param>
		private static void OnSelectedItemChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			try
			{
				if (newvalue == null)
				{
					return;
				}

				if (!(bindable is BindableRadioGroup radioGroup))
				{
					return;
				}

				// In multiple selection SelectedValue does not change the checked state;
				// SelectedValues drives it instead.
				if (!radioGroup.MultipleSelection)
				{
					foreach (var radioButton in radioGroup.Items)
					{
						// Buttons are matched by Equals on Value, so a null Value throws and the
						// exception is swallowed, leaving later buttons untouched.
						var isChecked = radioButton.Value.Equals(newvalue);
						if (radioButton.Checked != isChecked)
						{
							radioButton.Checked = isChecked;
						}
					}
				}
			}
			catch(Exception )
			{
				//ignore
			}
		}

		/// <summary>
		/// Raised when property of a control has selectedvalues been changed.
		/// </summary>
		/// <param name="bindable">Bindable control.</param>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		private static void OnSelectedValuesChagned(BindableObject bindable, object oldValue, object newValue)
		{
			try
			{
				if (newValue == null)
				{
					return;
				}

				if (!(bindable is BindableRadioGroup radioGroup))
				{
					return;
				}

				if (newValue is List<object> itemValues)
				{
					foreach (var radioButton in radioGroup.Items)
					{
						// Checked is only written when it differs, which keeps the handler from
						// being raised for buttons already in the right state.
						var isChecked = itemValues.Contains(radioButton.Value);
						if (radioButton.Checked != isChecked)
						{
							radioButton.Checked = isChecked;
						}
					}
				}
			}
			catch(Exception)
			{
				//ignore
			}
		}

		private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue) 
		{
			try
			{
				if (!(bindable is BindableRadioGroup radioGroup))
				{
					return;
				}

				foreach (var radioButton in radioGroup.Items)
				{
					// Handlers are detached from the old buttons before they are dropped, so those
					// buttons no longer change this group's selection.
					radioButton.CheckedChanged -= radioGroup.OnCheckedChanged;
				}

				radioGroup.Children.Clear();
				radioGroup.Items.Clear();

				int id = 0;
				// A null ItemsSource throws here and is swallowed after the children are cleared,
				// leaving the group empty.
				foreach (var radioItem in radioGroup.ItemsSource)
				{
					var radioButton = new RadioButton
					{
						Text = radioItem.Text,
						Id = id++,
						TextColor = radioGroup.TextColor,
						Checked = radioItem.IsChecked
					};

					// The handler is attached only after Checked is set from radioItem.IsChecked,
					// so initial states do not change the selection.
					radioButton.CheckedChanged += radioGroup.OnCheckedChanged;
					radioGroup.Items.Add(radioButton);
					radioGroup.Children.Add(radioButton);
				}
			}
			catch (Exception)
			{
				// Nothing to do
			}	
		}

		/// <summary>
		/// search child elemment and attach radio button click event.
		/// </summary>
		/// <param name="child">Child.</param>
		protected override void OnChildAdded(Element child)
		{
			try
			{
				base.OnChildAdded(child);

				// When ItemsSource is set, buttons are already registered by OnItemsSourceChanged;
				// only directly added children are picked up here.
				if (ItemsSource == null)
				{
					if (child is RadioButton radioButton)
					{
						// Removing before adding ensures the handler is attached once even if the
						// same button is added again.
						radioButton.CheckedChanged -= OnCheckedChanged;
						radioButton.CheckedChanged += OnCheckedChanged;

						Items.Add(radioButton);
					}
				}
			}
			catch (Exception)
			{
				// Nothing to do...
			}
		}
	}
}
