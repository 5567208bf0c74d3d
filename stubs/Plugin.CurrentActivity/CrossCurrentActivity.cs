// Stand-in for Plugin.CurrentActivity (not served here): the current activity (given at Init) and the application context.
using Android.App;
using Android.Content;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        Context AppContext { get; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    internal sealed class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public Context AppContext => Application.Context ?? Activity?.ApplicationContext;

        public void Init(Activity activity, Bundle bundle)
        {
            // Stub only stores it; the plugin also tracks later activities via lifecycle
            // callbacks.
            Activity = activity;
        }
    }
}
