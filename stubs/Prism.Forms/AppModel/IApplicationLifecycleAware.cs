// Stand-in for Prism.Forms (not served here): sleep/resume notification for the shown page and its view model.
namespace Prism.AppModel
{
    public interface IApplicationLifecycleAware
    {
        void OnResume();
        void OnSleep();
    }
}
