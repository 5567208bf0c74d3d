// Stand-in for Mono.Android (not served here): Android.OS; the phone reports Android 10 (API 29, Q).
using System.Collections.Generic;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        O = 26,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    // Saved instance state: a plain key-value bag.
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void PutString(string key, string value) => _values[key] = value;

        public string GetString(string key) => _values.TryGetValue(key, out var value) ? value as string : null;
    }
}
