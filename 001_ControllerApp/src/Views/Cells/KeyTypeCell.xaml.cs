/*
 * A list cell whose radio button, once checked, makes the cell's bound item the parent ListView's
 * selected item.
 */
using Xamarin.Forms;

namespace ControllerApp.Views.Cells {
    public partial class KeyTypeCell : ViewCell {
        public KeyTypeCell() {
            InitializeComponent();
            Radio.CheckedChanged += Radio_CheckedChanged;
        }

        void Radio_CheckedChanged(object sender, Xamarin.Forms.Internals.EventArg<bool> e) {
            // Unchecking changes nothing, and a cell whose parent is not a ListView ignores the
            // radio button.
            if(Parent is ListView item && e.Data) {
                item.SelectedItem = BindingContext;
            }
        }
    }
}
