/*
 * A swipeable list cell that reveals two action buttons by sliding its content sideways. The
 * constructor gives the base SwipeGridView functions that return the content view and the button
 * pair, and pressing either button slides the content back. ShowMenu and HideMenu run this cell's
 * fade and offsets alongside the base animation and finish when all of them are done. A tap on the
 * content selects its bound item in the parent ListView.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ControllerApp.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ControlPointCell : SwipeGridView
	{
		public static readonly BindableProperty ControlCommandProperty = BindableProperty.Create(nameof(ControlCommand),
			                                                                                 typeof(ICommand),
			                                                                                 typeof(ControlPointCell));

		public ControlPointCell()
		{
			InitializeComponent();

			ParentFunc = () => Content;
			// ShowMenu and HideMenu index this array by position, so element 0 must stay
			// ControlButton and element 1 RemoveButton.
			MenusFunc = () => new View[] { ControlButton, RemoveButton };

			ControlButton.Clicked += (sender, args) =>
			{
				// Either button closes the menu, and neither click handler here does anything
				// else.
				HideMenu(Content,
				         BindingContext,
				         menus: MenusFunc?.Invoke());
			};

			RemoveButton.Clicked += (sender, args) =>
			{
				HideMenu(Content,
				         BindingContext,
				         menus: MenusFunc?.Invoke());
			};
		}

		/// <summary>
		///     Управление точкой контроля.
		/// </summary>
		public ICommand ControlCommand
		{
			get => (ICommand) GetValue(ControlCommandProperty);
			set => SetValue(ControlCommandProperty, value);
		}

		protected override Task ShowMenu(View container,
		                                 object binding,
		                                 bool animation = true,
		                                 params View[] menus)
		{
			// Every animation takes 150 ms, or 0 when animation is false. The content moves 110
			// left and fades to 0.3. Each button also moves 110 left from the place HideMenu puts
			// it: ControlButton from 55 to -55 and RemoveButton from 110 to 0.
			return Task.WhenAll(container.FadeTo(0.3, animation ? 150u : 0),
			                    container.TranslateTo(-110, 0, animation ? 150u : 0),
			                    menus[0].TranslateTo(-55, 0, animation ? 150u : 0),
			                    menus[1].TranslateTo(0, 0, animation ? 150u : 0),
			                    base.ShowMenu(container,
			                                  binding,
			                                  animation,
			                                  menus));
		}

		protected override Task HideMenu(View container,
		                                 object binding,
		                                 bool animation = true,
		                                 params View[] menus)
		{
			// Reverses ShowMenu: the content returns to full opacity and offset 0, and the buttons
			// go back to 55 and 110.
			return Task.WhenAll(container.FadeTo(1, animation ? 150u : 0),
			                    container.TranslateTo(0, 0, animation ? 150u : 0),
			                    menus[0].TranslateTo(55, 0, animation ? 150u : 0),
			                    menus[1].TranslateTo(110, 0, animation ? 150u : 0),
			                    base.HideMenu(container,
			                                  binding,
			                                  animation,
			                                  menus));
		}


		private void TapGestureRecognizer_OnTapped(object sender,
		                                           EventArgs e)
		{
			// The item is selected only when the sender is a ContentView and the cell's direct
			// Parent is a ListView; otherwise the tap is ignored.
			if (sender is ContentView contentView)
			{
				if (Parent is ListView listView)
				{
					listView.SelectedItem = contentView.BindingContext;
				}
			}
		}
	}
}
