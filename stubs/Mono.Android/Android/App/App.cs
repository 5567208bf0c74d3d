// Stand-in for Mono.Android (not served here): Android.App: Activity with the lifecycle a launcher starts (Launch), the application context, and the Activity attribute.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Activity : ContextWrapper
    {
        public Activity() : base(null)
        {
        }

        // What Android does when a launcher starts the activity: attach its base context, then create, start and resume it.
        public void Launch(Context baseContext, Bundle savedInstanceState)
        {
            Application.Context ??= baseContext.ApplicationContext;
            AttachBaseContext(baseContext);
            OnCreate(savedInstanceState);
            OnStart();
            OnResume();
        }

        // True once Finish has been called (the default back press finishes the activity).
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
        }
    }

    public class Application : ContextWrapper
    {
        public Application() : base(null)
        {
        }

        // The application context; set when the first activity is launched with the host's context.
        public static Context Context { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
