using System.Threading.Tasks;
using ControllerApp.Views.Popups;

namespace ControllerApp.Constants
{
    /// <summary>
    /// How the progress popup closed, with the task it was waiting on.
    /// </summary>
    public class ProgressDialogNavigationResult
    {
        public ProgressDialogNavigationResult(ProgressBarResult result, Task taskToWait)
        {
            Result = result;
            TaskToWait = taskToWait;
        }

        public ProgressBarResult Result { get; }

        public Task TaskToWait { get; }
    }
}
