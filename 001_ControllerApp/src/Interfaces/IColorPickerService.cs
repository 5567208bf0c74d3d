using System.Threading.Tasks;
using Xamarin.Forms;

namespace ControllerApp.Interfaces
{
    /// <summary>
    /// Platform colour picker dialog.
    /// </summary>
    public interface IColorPickerService
    {
        /// <summary>
        /// Returns the picked colour, or Color.Default when the dialog is cancelled.
        /// </summary>
        Task<Color> ShowColorPicker(string title, string cancel, string ok, Color current, string preferenceName);
    }
}
