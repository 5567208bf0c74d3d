/*
 * Grid subclass that adds no behavior beyond a parameterless constructor.
 */
using Xamarin.Forms;

namespace ControllerApp.Controls
{
    public class DashGrid : Grid
    {
        public DashGrid()
        {
        }
    }
}
