// Stand-in for Mono.Android (not served here): Android.Content.Context; the host creates the base context, activities wrap it, system services and broadcasts are the "system".
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";

        private readonly Resources _resources;

        // The host's base context: this machine's resources with the given configuration.
        public Context() : this(new Configuration())
        {
        }

        protected Context(Configuration configuration)
        {
            _resources = new Resources(configuration);
        }

        public virtual Resources Resources => _resources;

        public virtual Context ApplicationContext => this;

        public virtual object GetSystemService(string name) => SystemServices.Get(name);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) =>
            Broadcasts.Register(this, receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Broadcasts.Unregister(receiver);

        // Sends the intent to every registered receiver whose filter matches; it stays sticky for later ones.
        public virtual void SendStickyBroadcast(Intent intent) => Broadcasts.Send(intent);

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) =>
            new ConfigurationContext(this, overrideConfiguration);

        private sealed class ConfigurationContext : ContextWrapper
        {
            private readonly Resources _overridden;

            public ConfigurationContext(Context @base, Configuration configuration) : base(@base)
            {
                _overridden = new Resources(new Configuration(configuration));
            }

            public override Resources Resources => _overridden;
        }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        public Context BaseContext { get; private set; }

        protected virtual void AttachBaseContext(Context @base)
        {
            BaseContext = @base;
        }

        public override Resources Resources => BaseContext?.Resources ?? base.Resources;

        public override Context ApplicationContext => BaseContext?.ApplicationContext ?? this;
    }
}
