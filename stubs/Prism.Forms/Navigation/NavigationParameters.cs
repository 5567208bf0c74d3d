// Stand-in for Prism.Forms (not served here): navigation parameters with query-string parsing and typed reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Navigation
{
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public NavigationParameters() { }

        public NavigationParameters(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return;
            query = query.Trim();
            if (query.StartsWith("?")) query = query.Substring(1);
            foreach (var part in query.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
                Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        public object this[string key]
        {
            get
            {
                foreach (var e in _entries) if (e.Key == key) return e.Value;
                return null;
            }
            set
            {
                int i = _entries.FindIndex(e => e.Key == key);
                if (i >= 0) _entries[i] = new KeyValuePair<string, object>(key, value);
                else _entries.Add(new KeyValuePair<string, object>(key, value));
            }
        }

        public int Count => _entries.Count;
        public IEnumerable<string> Keys => _entries.Select(e => e.Key).ToList();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key)
        {
            // If the stored value cannot be converted, this stub returns default(T). Prism's
            // GetValue throws an InvalidCastException in that case and returns the default only
            // when the key is absent.
            TryGetValue(key, out T value);
            return value;
        }


        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var e in _entries)
                if (e.Key == key)
                    return TryConvert(e.Value, out value);
            value = default;
            return false;
        }

        internal static bool TryConvert<T>(object raw, out T value)
        {
            value = default;
            if (raw == null) return false;
            var target = typeof(T);
            if (raw is T t) { value = t; return true; }
            var underlying = Nullable.GetUnderlyingType(target) ?? target;
            try
            {
                if (underlying.IsEnum)
                {
                    var s = raw.ToString();
                    if (Enum.IsDefined(underlying, s) || int.TryParse(s, out _))
                    {
                        value = (T)Enum.Parse(underlying, s, true);
                        return true;
                    }
                    return false;
                }
                if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    value = (T)Convert.ChangeType(raw, underlying, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception)
            {
                value = default;
                return false;
            }
            return false;
        }


        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
