// Stand-in for Xamarin.Essentials' Android part (not served here): Platform.Init keeps the activity; permission results have no request to complete, as every permission is granted here.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        // Permissions.RequestAsync never waits on the activity here (every permission is granted), so no request is pending.
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
