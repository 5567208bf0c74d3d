/*
 * A list row whose content slides left to reveal Run, Rename and Remove buttons, and slides back
 * to hide them. The constructor supplies the content and the three buttons through delegates and
 * makes each button click hide the menu again. The show and hide overrides animate the content and
 * the buttons together, alongside the base behaviour. Tapping the content selects its item in the
 * enclosing ListView.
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
    public partial class ReportCell
    {
        /// <summary>
        /// Bindable so the page can bind a command for Run; it defaults to null and flows one way,
        /// from source to cell.
        /// </summary>
        public static readonly BindableProperty RunCommandProperty = BindableProperty.Create(nameof(RunCommand), typeof(ICommand), typeof(ReportCell), null, BindingMode.OneWay);

        public ReportCell()
        {
            InitializeComponent();
            ParentFunc = delegate { return Content; };
            // Order matters: ShowMenu and HideMenu index menus 0, 1 and 2 as Run, Rename and
            // Remove, so this array must hold at least three entries.
            MenusFunc = delegate { return new View[] {RunButton, RenameButton, RemoveButton}; };
            RenameButton.Clicked += (sender, args) => { HideMenu(Content, BindingContext, true, MenusFunc?.Invoke()); };
            RemoveButton.Clicked += (sender, args) => { HideMenu(Content, BindingContext, true, MenusFunc?.Invoke()); };
            RunButton.Clicked += (sender, args) => { HideMenu(Content, BindingContext, true, MenusFunc?.Invoke()); };
        }

        public ICommand RunCommand
        {
            set => SetValue(RunCommandProperty, value);
            get => (ICommand) GetValue(RunCommandProperty);
        }

        protected override Task ShowMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            // Content moves 165 left and dims to 0.3, while the buttons move to -110, -55 and 0,
            // so they sit 55 apart; with animation off every duration is 0 and the move is
            // instant.
            return Task.WhenAll(container.FadeTo(0.3, (uint) (animation ? 150 : 0)),
                                container.TranslateTo(-165, 0, (uint) (animation ? 150 : 0)),
                                menus[0].TranslateTo(-110, 0, (uint) (animation ? 150 : 0)),
                                menus[1].TranslateTo(-55, 0, (uint) (animation ? 150 : 0)),
                                menus[2].TranslateTo(0, 0, (uint) (animation ? 150 : 0)),
                                base.ShowMenu(container, binding, animation, menus));
        }

        protected override Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            // Reverses ShowMenu: each button moves 165 to the right of its shown spot (-110 to 55,
            // -55 to 110, 0 to 165), the same distance the content moves back.
            return Task.WhenAll(container.FadeTo(1, (uint) (animation ? 150 : 0)),
                                container.TranslateTo(0, 0, (uint) (animation ? 150 : 0)),
                                menus[0].TranslateTo(55, 0, (uint) (animation ? 150 : 0)),
                                menus[1].TranslateTo(110, 0, (uint) (animation ? 150 : 0)),
                                menus[2].TranslateTo(165, 0, (uint) (animation ? 150 : 0)),
                                base.HideMenu(container, binding, animation, menus));
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            // Acts only when the sender is a ContentView and the cell's Parent is a ListView; any
            // other tap is ignored.
            if (sender is ContentView contentView)
                if (Parent is ListView listView)
                    listView.SelectedItem = contentView.BindingContext;
        }
    }
}
