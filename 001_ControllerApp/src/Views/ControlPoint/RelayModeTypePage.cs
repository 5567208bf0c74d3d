/*
 * Subclasses TypePage and renders each item through a RelayCell.
 */
using ControllerApp.ViewModels.ControlPoint;
using ControllerApp.Views.Cells;
using Xamarin.Forms;

namespace ControllerApp.Views.ControlPoint
{
    public class RelayModeTypePage : TypePage
    {
        public RelayModeTypePage()
        {
            // The template factory builds a new RelayCell for every item.
            ItemTemplate = new DataTemplate(() => new RelayCell());
        }
    }
}
