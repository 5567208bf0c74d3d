/*
 * A list row whose content slides left to reveal three buttons: clone, edit and remove. The
 * constructor supplies the moving content and the ordered button array through ParentFunc and
 * MenusFunc, the ShowMenu and HideMenu overrides animate them together over 225 ms, and tapping
 * the content selects the bound item in the hosting ListView. It also adds a bindable EditCommand
 * alongside the other swipe commands.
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
    public partial class SchedulerCell
    {
        public SchedulerCell()
        {
            InitializeComponent();
            ParentFunc = () => Content;
            // The order fixes indexing in the animations: menus[0] clone, menus[1] edit, menus[2]
            // remove.
            MenusFunc = () => new[] { CloneButton, EditButton, RemoveButton };

            // Each button click closes the menu with animation, so the row snaps back after any
            // action.
            CloneButton.Clicked += (sender, args) => HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
            EditButton.Clicked += (sender, args) => HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
            RemoveButton.Clicked += (sender, args) => HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
        }

        public static readonly BindableProperty EditCommandProperty =
            BindableProperty.Create(nameof(EditCommand), typeof(ICommand), typeof(SwipeMenuCell));

        /// <summary>
        /// Backed by EditCommandProperty, so it can be set from a XAML binding like the other
        /// commands.
        /// </summary>
        public ICommand EditCommand
        {
            get => (ICommand)GetValue(EditCommandProperty);
            set => SetValue(EditCommandProperty, value);
        }

        /// <summary>
        /// Every view moves by 165, three steps of 55, keeping the strip together: clone 55 → -110,
        /// edit 110 → -55, remove 165 → 0, content 0 → -165 while fading to 0.3. Passing animation
        /// false uses a 0 ms duration.
        /// </summary>
        protected override Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(0.3, animation ? (uint)225 : 0),
                container.TranslateTo(-(165.0), 0, animation ? (uint)225 : 0),
                menus[0].TranslateTo(-110.0, 0, animation ? (uint)225 : 0),
                menus[1].TranslateTo(-55.0, 0, animation ? (uint)225 : 0),
                menus[2].TranslateTo(0, 0, animation ? (uint)225 : 0),
                base.ShowMenu(container, binding, animation, menus));
        }

        /// <summary>
        /// Reverses ShowMenu: the buttons return to 55, 110 and 165 to the right, and the content
        /// goes back to 0 at full opacity.
        /// </summary>
        protected override Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(1, animation ? (uint)225 : 0),
                container.TranslateTo(0, 0, animation ? (uint)225 : 0),
                menus[0].TranslateTo(55.0, 0, animation ? (uint)225 : 0),
                menus[1].TranslateTo(110.0, 0, animation ? (uint)225 : 0),
                menus[2].TranslateTo(165.0, 0, animation ? (uint)225 : 0),
                base.HideMenu(container, binding, animation, menus));
        }


        /// <summary>
        /// Does nothing unless the sender is a ContentView and the cell sits directly in a
        /// ListView.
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
