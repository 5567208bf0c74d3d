/*
 * A list row whose content slides left by 150 to reveal a single delete button, and slides back to
 * hide it. The constructor supplies the content and a one-button array through ParentFunc and
 * MenusFunc, the ShowMenu and HideMenu overrides animate both over 150 ms, and tapping the content
 * selects the bound item in the hosting ListView. It also exposes a bindable EditCommand.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ControllerApp.Helpers;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeScheduleCell
    {
        public TimeScheduleCell()
        {
            InitializeComponent();
            ParentFunc = () => Content;
            // A one-element array, so the animations only touch menus[0].
            MenusFunc = () => new[] { DeleteButton };
        }

        public static readonly BindableProperty EditCommandProperty =
            BindableProperty.Create(nameof(EditCommand), typeof(ICommand), typeof(SwipeMenuCell));

        /// <summary>
        /// Backed by EditCommandProperty so it can be bound from XAML.
        /// </summary>
        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        /// <summary>
        /// Content and button both move by 150: the button goes from 150 to 0 while the content
        /// goes from 0 to -150 and fades to 0.3. If animation is false the duration is 0.
        /// </summary>
        protected override Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(0.3, animation ? (uint)150 : 0),
                container.TranslateTo(-(150.0), 0, animation ? (uint)150 : 0),
                menus[0].TranslateTo(0, 0, animation ? (uint)150 : 0),
                base.ShowMenu(container, binding, animation, menus));
        }

        protected override Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(1, animation ? (uint)150 : 0),
                container.TranslateTo(0, 0, animation ? (uint)150 : 0),
                menus[0].TranslateTo(150.0, 0, animation ? (uint)150 : 0),
                base.HideMenu(container, binding, animation, menus));
        }

        /// <summary>
        /// Ignored unless the sender is a ContentView and the cell's direct Parent is a ListView.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is ContentView cv)
            {
                if (Parent is ListView parent)
                {
                
                    parent.SelectedItem = cv.BindingContext;
                }
            }
        }
    }
}
