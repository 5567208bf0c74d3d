/*
 * Plain settings holder with no logic for a progress-bar popup: formatted title and body, button
 * label, display duration and a task.
 */
using System;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace ControllerApp.Views.Popups
{
    public class ProgressBarPopupOptions
    {
        public FormattedString Title { get; set; }
        public FormattedString Text { get; set; }
        public string ButtonText { get; set; }
        public TimeSpan DisplayTime { get; set; }
        public Task TaskToWait { get; set; }
    }
}
