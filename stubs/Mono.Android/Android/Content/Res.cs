// Stand-in for Mono.Android (not served here): Android.Content.Res: configuration, resources (framework ids by name) and colour state lists.
using System;
using System.Collections.Generic;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Configuration()
        {
            FontScale = 1f;
        }

        public Configuration(Configuration o)
        {
            FontScale = o.FontScale;
        }

        public float FontScale { get; set; }
    }

    public class Resources : Java.Lang.Object
    {
        // Framework ids looked up by name (internal to the framework, so not in Android.Resource.Id).
        internal static readonly Dictionary<string, int> FrameworkIds = new Dictionary<string, int>
        {
            { "android:id/search_mag_icon", 0x01020250 }
        };

        public Resources(Configuration configuration)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; }

        // name is "package:type/entry", or "entry" with defType and defPackage; 0 when there is no such resource.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var full = name;
            if (!name.Contains(":"))
                full = defPackage + ":" + (name.Contains("/") ? name : defType + "/" + name);
            return FrameworkIds.TryGetValue(full, out var id) ? id : 0;
        }
    }

    public class ColorStateList : Java.Lang.Object
    {
        private readonly int[][] _states;
        private readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        public int DefaultColor => _colors.Length > 0 ? _colors[_colors.Length - 1] : 0;

        // The first state spec that the view's state set matches wins; a negative id means "not in that state".
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < _states.Length; i++)
            {
                if (Matches(_states[i], stateSet ?? Array.Empty<int>()))
                    return _colors[i];
            }
            return defaultColor;
        }

        public static ColorStateList ValueOf(int color) => new ColorStateList(new[] { new int[0] }, new[] { color });

        private static bool Matches(int[] spec, int[] stateSet)
        {
            foreach (var s in spec)
            {
                var present = Array.IndexOf(stateSet, Math.Abs(s)) >= 0;
                if (s > 0 ? !present : present) return false;
            }
            return true;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Attribute
        {
            public const int StateChecked = 0x010100a0;
        }
    }
}
