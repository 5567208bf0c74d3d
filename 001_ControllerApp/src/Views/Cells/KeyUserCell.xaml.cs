/*
 * Shows one key user as a swipeable list cell with two hidden action buttons, for a new key and
 * for removal. The cell binds its selection mode to the view model of whichever parent holds it,
 * and entering selection mode switches the swipe menu off. Opening and closing the menu slide the
 * row and both buttons in parallel with the base swipe logic. Tapping the row pushes its item into
 * the parent's selection and clears it at once, and each new binding context reloads the user
 * photo or a placeholder.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ControllerApp.Controls;
using ControllerApp.Helpers;
using ControllerApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ControllerApp.Views.Cells
{
    public partial class KeyUserCell : SwipeGridView
    {
        /// <summary>
        /// Команда, вызываемая при добавлении нового ключа
        /// </summary>
        public static readonly BindableProperty NewKeyCommandProperty =
            BindableProperty.Create(nameof(NewKeyCommand),
                                    typeof(ICommand),
                                    typeof(KeyUserCell),
                defaultBindingMode: BindingMode.TwoWay);

        /// <summary>
        /// Режим выбора
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode),
                                    typeof(bool),
                                    typeof(KeyUserCell),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnSelectionModePropertyChanged);


        /// <summary>
        /// Only a bool new value changes anything, so the menu cannot be swiped open while the list
        /// is selecting items: true gives IsMenuEnabled false, and false gives it true.
        /// </summary>
        private static void OnSelectionModePropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is KeyUserCell element)
            {
                if (newvalue is bool inSelectionMode)
                {
                    element.IsMenuEnabled = !inSelectionMode;
                }
            }
        }


        public KeyUserCell()
        {
            InitializeComponent();
            ParentFunc = () => Content;
            // The order of this array matters: ShowMenu and HideMenu move index 0 (NewKeyButton)
            // and index 1 (RemoveButton) to different offsets, so both need at least two entries.
            MenusFunc = () => new View[]
            {
                NewKeyButton,
                RemoveButton
            };
            // Each button only closes the menu here, and the returned task is not awaited, so the
            // handler returns while the animation runs.
            NewKeyButton.Clicked += (sender, args) =>
            {
                HideMenu(Content, BindingContext, menus: MenusFunc?.Invoke());
            };
            RemoveButton.Clicked += (sender, args) =>
            {
                HideMenu(Content, BindingContext, menus: MenusFunc?.Invoke());
            };
        }


        /// <inheritdoc />
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Dropping the old binding first keeps a cell moved to another parent from still
            // following the previous parent's view model, and leaves it unbound when detached.
            RemoveBinding(SelectionModeProperty);
            if (Parent != null)
            {
                // Source is the parent's BindingContext object as it is at this moment, so a later
                // change of the parent's context is not followed until the parent is set again.
                this.SetBinding(SelectionModeProperty, new Binding
                {
                    // Т.к. внутри ячейки (в том месте, где созданы кнопки со стороны ListView) 
                    // нет необходимых данных из-за шаблонного создания, то переходим на родителя
                    Source = Parent?.BindingContext,
                    // SelectionMode - свойство VM из контекста ListView (у которых установлена команда)
                    Path = "SelectionMode"
                });
            }
        }


        /// <summary>
        /// Обработчик изменения контекста привязки
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var cachedImage = UserPhoto;
            if (BindingContext is KeyUserVm keyUser)
            {
                // A null or empty photo falls back to the large placeholder image.
                var source = 
                    !string.IsNullOrEmpty(keyUser.Photo) 
                        ? keyUser.Photo 
                        : ImageNameHelper.UserImagePlaceholderLarge;
                // Clearing first makes the source change even when the reused cell gets the same
                // photo as before.
                cachedImage.Source = null;
                cachedImage.Source = source;
            }
        }


        /// <inheritdoc />
        protected override async Task ShowMenu(View container, object binding, bool animation = true,
                                                                               params View[] menus)
        {
            // Opening: the row dims to 0.3 and slides 110 left, button 0 goes from its hidden
            // offset of 55 to -55 and button 1 from 110 to 0, each over 150 ms, or instantly with
            // animation off.
            await Task.WhenAll(
            container.FadeTo(0.3, animation ? 150u : 0),
            container.TranslateTo(-110, 0, animation ? 150u : 0),
            menus[0].TranslateTo(-55, 0, animation ? 150u : 0),
            menus[1].TranslateTo(0, 0, animation ? 150u : 0),
            base.ShowMenu(container, binding, animation, menus));
        }


        /// <summary>
        /// Closing reverses ShowMenu: the row returns to full opacity at 0, and the buttons return
        /// to the 55 and 110 offsets they start from on the next open.
        /// </summary>
        protected override async Task HideMenu(View container, object binding, bool animation = true, params View[] menus)
        {
            await Task.WhenAll(
            container.FadeTo(1, animation ? 150u : 0),
            container.TranslateTo(0, 0, animation ? 150u : 0),
            menus[0].TranslateTo(55, 0, animation ? 150u : 0),
            menus[1].TranslateTo(110, 0, animation ? 150u : 0),
            base.HideMenu(container, binding, animation, menus));
        }


        /// <summary>
        /// Tapping the row sets the list's selection manually, since the tap recognizer on the
        /// row takes the tap; the selection is cleared again so the same row can be tapped twice.
        /// </summary>
        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is ContentView contentView)
            {
                // Only a SelectableItemsView parent is updated; under any other parent the tap
                // does nothing.
                if (Parent is SelectableItemsView control)
                {
                    control.SelectedItem = (contentView).BindingContext;
                    control.SelectedItem = null;
                }
            }
        }


        #region Свойства

        /// <summary>
        /// Команда, вызываемая при добавлении нового ключа
        /// </summary>
        public ICommand NewKeyCommand
        {
            get => (ICommand)GetValue(NewKeyCommandProperty);
            set => SetValue(NewKeyCommandProperty, value);
        }

        /// <summary>
        /// Режим выбора
        /// </summary>
        public bool SelectionMode
        {
            get => (bool)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }
        #endregion
    }
}
