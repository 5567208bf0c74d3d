/*
 * List cell that reveals clone, rename and remove buttons by sliding its content left and fading
 * it, then slides them away again when any button is clicked. The base SwipeGridView obtains the
 * content and the buttons through ParentFunc and MenusFunc. The overridden animations run
 * alongside the base show and hide logic through Task.WhenAll.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ControllerApp.Controls;

namespace ControllerApp.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserAccessRightsCell : SwipeGridView
    {
        public UserAccessRightsCell()
        {
            InitializeComponent();

            ParentFunc = () =>
            {
                return this.Content;
            };
            MenusFunc = () =>
            {
                return new View[] { this.CloneButton, this.RenameButton, this.RemoveButton };
            };

            // Each click also collapses the menu, with animation.
            CloneButton.Clicked += (sender, args) => { this.HideMenu(Content, this.BindingContext, true, MenusFunc?.Invoke()); };
            RenameButton.Clicked += (sender, args) => { this.HideMenu(Content, this.BindingContext, true, MenusFunc?.Invoke()); };
            RemoveButton.Clicked += (sender, args) => { this.HideMenu(Content, this.BindingContext, true, MenusFunc?.Invoke()); };
        }

        /// <summary>
        /// The content moves left by 165, three 55-unit steps. The buttons move from the offsets
        /// HideMenu leaves (55, 110, 165) to -110, -55 and 0. With animation false, each duration
        /// is 0, so positions jump. The menus array needs at least three entries.
        /// </summary>
        protected override async Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            await Task.WhenAll(
                 container.FadeTo(0.3, animation ? 225u : 0u),
                 container.TranslateTo(-165, 0, animation ? 225u : 0u),
                 menus[0].TranslateTo(-110, 0, animation ? 225u : 0u),
                 menus[1].TranslateTo(-55, 0, animation ? 225u : 0u),
                 menus[2].TranslateTo(0, 0, animation ? 225u : 0u),
                 base.ShowMenu(container, binding, animation, menus));
        }

        protected override async Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            await Task.WhenAll(
                container.FadeTo(1, animation ? 225u : 0u),
                 container.TranslateTo(0, 0, animation ? 225u : 0u),
                 menus[0].TranslateTo(55, 0, animation ? 225u : 0u),
                 menus[1].TranslateTo(110, 0, animation ? 225u : 0u),
                 menus[2].TranslateTo(165, 0, animation ? 225u : 0u),
                 base.HideMenu(container, binding, animation, menus));
        }

        /// <summary>
        /// A tap selects the bound item in the enclosing ListView, but only when the cell's direct
        /// parent is a ListView.
        /// </summary>
        void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is ContentView element && this.Parent is ListView listView)
            {
                listView.SelectedItem = element.BindingContext;
            }
        }
    }
}
