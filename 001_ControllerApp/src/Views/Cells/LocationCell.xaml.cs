/*
 * Shows a location as a swipeable list cell whose hidden menu holds rename and remove buttons,
 * which open and close with the same sliding offsets as the key user cell. It has no
 * selection-mode binding, so the menu is never switched off by the list. A tap on the row sets the
 * parent ListView's selected item and leaves it set.
 */
using System;
using System.Threading.Tasks;
using ControllerApp.Controls;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    public partial class LocationCell : SwipeGridView
    {
        public LocationCell()
        {
            InitializeComponent();
            ParentFunc = () => Content;
            // Index 0 must be RenameButton and index 1 RemoveButton, because the menu animations
            // move each index to its own offset.
            MenusFunc = () => new View[]
            {
                RenameButton,
                RemoveButton
            };
            RenameButton.Clicked += (sender, args) =>
            {
                HideMenu(Content, BindingContext, menus: MenusFunc?.Invoke());
            };
            RemoveButton.Clicked += (sender, args) =>
            {
                HideMenu(Content, BindingContext, menus: MenusFunc?.Invoke());
            };
        }

        /// <summary>
        /// Uses the same 110, -55 and 0 offsets and the same 150 ms timing as KeyUserCell.
        /// </summary>
        protected override async Task ShowMenu(View container, object binding, bool animation = true,
                                               params View[] menus)
        {
            await Task.WhenAll(
            container.FadeTo(0.3, animation ? 150u : 0),
            container.TranslateTo(-110, 0, animation ? 150u : 0),
            menus[0].TranslateTo(-55, 0, animation ? 150u : 0),
            menus[1].TranslateTo(0, 0, animation ? 150u : 0),
            base.ShowMenu(container, binding, animation, menus));
        }

        protected override async Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            await Task.WhenAll(
            container.FadeTo(1, animation ? 150u : 0),
            container.TranslateTo(0, 0, animation ? 150u : 0),
            menus[0].TranslateTo(55, 0, animation ? 150u : 0),
            menus[1].TranslateTo(110, 0, animation ? 150u : 0),
            base.HideMenu(container, binding, animation, menus));
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is ContentView contentView)
            {
                // The selection is not cleared afterwards, so tapping the same row again assigns
                // an equal item and leaves the property unchanged.
                if (Parent is ListView control)
                {
                    control.SelectedItem = (contentView).BindingContext;
                }
            }
        }
    }
}
