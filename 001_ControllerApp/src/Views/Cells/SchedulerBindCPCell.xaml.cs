/*
 * A list row that slides its content left to uncover two action buttons, clone and remove, and
 * slides it back again. The constructor hands the content view and the button array to ParentFunc
 * and MenusFunc, the two overrides animate those views together, and a tap on the content selects
 * the bound item in the hosting ListView.
 */
using System;
using System.Threading.Tasks;
using ControllerApp.Helpers;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulerBindCPCell
    {
        public SchedulerBindCPCell()
        {
            InitializeComponent();
            ParentFunc = () => Content;
            // Array order matters: menus[0] is the clone button and menus[1] the remove button,
            // which is how ShowMenu and HideMenu index them.
            MenusFunc = () => new[] { CloneButton, RemoveButton };

            // Clicking either button closes the menu with animation, so the row returns to rest
            // after the action.
            CloneButton.Clicked += (sender, args) => HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
            RemoveButton.Clicked += (sender, args) => HideMenu(Content, BindingContext, true, MenusFunc?.Invoke());
        }

        /// <summary>
        /// The content and both buttons shift by the same 110 units, so they travel as one strip:
        /// clone goes from 55 to -55, remove from 110 to 0, and the content from 0 to -110 while
        /// fading to 0.3. When animation is false the duration is 0 and the views jump straight to
        /// place.
        /// </summary>
        protected override Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(0.3, animation ? (uint)150 : 0),
                container.TranslateTo(-(110.0), 0, animation ? (uint)150 : 0),
                menus[0].TranslateTo(-55.0, 0, animation ? (uint)150 : 0),
                menus[1].TranslateTo(0, 0, animation ? (uint)150 : 0),
                base.ShowMenu(container, binding, animation, menus));
        }

        protected override Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            return Task.WhenAll(
                container.FadeTo(1, animation ? (uint)150 : 0),
                container.TranslateTo(0, 0, animation ? (uint)150 : 0),
                menus[0].TranslateTo(55.0, 0, animation ? (uint)150 : 0),
                menus[1].TranslateTo(110.0, 0, animation ? (uint)150 : 0),
                base.HideMenu(container, binding, animation, menus));
        }


        /// <summary>
        /// Selection only happens when the sender is a ContentView and the cell's direct Parent is
        /// a ListView; otherwise the tap is ignored.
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
