/*
 * A list cell with swipe-revealed rename and remove buttons. It hands its content and the two
 * buttons to the SwipeGridView base, and animates them in and out alongside the base's own show
 * and hide. A tap on the content selects the bound item in the parent ListView.
 */
using System;
using System.Threading.Tasks;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DepartmentCell : ControllerApp.Controls.SwipeGridView
    {
        public DepartmentCell()
        {
            InitializeComponent();

            ParentFunc = () => Content;
            // ShowMenu and HideMenu treat menus[0] as the rename button and menus[1] as the remove
            // button, so this order matters and the array needs both entries.
            MenusFunc = () => new View[] {RenameButton, RemoveButton};

            // Clicking either button slides the menu closed, with animation.
            RenameButton.Clicked += (sender, args) =>
            {
                this.HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
            };

            RemoveButton.Clicked += (sender, args) =>
            {
                this.HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
            };
        }

        protected override Task ShowMenu(View container, object binding, bool animation = true,
            params View[] menus)
        {
            // The content slides 110 left and dims to 0.3 opacity while the buttons move in,
            // rename to -55 and remove to 0. This takes 150 ms, or happens at once when animation
            // is false.
            return Task.WhenAll(
                container.FadeTo(0.3, animation ? 150U : 0U),
                container.TranslateTo(-110, 0, animation ? 150U : 0U),
                menus[0].TranslateTo(-55, 0, animation ? 150U : 0U),
                menus[1].TranslateTo(0, 0, animation ? 150U : 0U),
                base.ShowMenu(container, binding, animation, menus));
        }

        protected override Task HideMenu(View container, object binding, bool animation = true,
            params View[] menus)
        {
            // This reverses ShowMenu: the content returns to 0 at full opacity, and the buttons
            // move back to 55 and 110.
            return Task.WhenAll(
                container.FadeTo(1, animation ? 150U : 0U), container.TranslateTo(0, 0, animation ? 150U : 0U),
                menus[0].TranslateTo(55, 0, animation ? 150U : 0U),
                menus[1].TranslateTo(110, 0, animation ? 150U : 0U),
                base.HideMenu(container, binding, animation, menus));
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is ContentView element)
            {
                // The item is selected only when the cell's direct parent is a ListView; otherwise
                // the tap does nothing.
                var listView = Parent as ListView;
                if (listView != null)
                {
                    listView.SelectedItem = element.BindingContext;
                }
            }
        }
    }
}
