/*
 * Subclasses TypePage with an empty constructor, so item display comes entirely from TypePage.
 */
using ControllerApp.ViewModels.ControlPoint;
using ControllerApp.Views.Cells;
using Xamarin.Forms;

namespace ControllerApp.Views.ControlPoint
{
    public class WorkModeTypePage : TypePage
    {
        public WorkModeTypePage()
        {
        }
    }
}
