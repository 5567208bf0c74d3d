/*
 * Checking the Radio control makes this cell's bound item the selected item of its parent
 * ListView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ControllerApp.Views.Cells
{
    public partial class RelayCell : ViewCell
    {
        public RelayCell()
        {
            InitializeComponent();
            Radio.CheckedChanged += RadioOnCheckedChanged;
        }

        private void RadioOnCheckedChanged(object sender, EventArg<bool> e)
        {
            // Unchecking never clears the selection; it only changes on a true checked state.
            if (Parent is ListView listView && e.Data) {
                listView.SelectedItem = BindingContext;
            }
        }
    }
}
