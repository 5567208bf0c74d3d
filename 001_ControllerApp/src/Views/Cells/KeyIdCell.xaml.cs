/*
 * A swipe-menu cell that exposes an ICommand as a bindable property, so XAML bindings can supply
 * it.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace ControllerApp.Views.Cells
{
    public partial class KeyIdCell : SwipeMenuCell
    {
        public KeyIdCell ()
        {
            InitializeComponent ();
        }


        /// <summary>
        /// The property defaults to null and binds two-way unless a binding sets its own mode.
        /// </summary>
        public static readonly BindableProperty ShareCommandProperty = BindableProperty.Create(
            propertyName: nameof(ShareCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(KeyIdCell),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);

        public ICommand ShareCommand
        {
            // Reading and writing go through the bindable property, so values from bindings and
            // code share one store.
            get => (ICommand)GetValue(ShareCommandProperty);
            set => SetValue(ShareCommandProperty, value);
        }
    }
}
