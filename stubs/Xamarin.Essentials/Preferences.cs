// Stand-in for Xamarin.Essentials (not served here): Preferences kept in preferences.json in the app's data folder.
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly JsonFileStore Store = new JsonFileStore("preferences.json");

        /// <summary>
        /// No sharedName overloads here: every key lives in the one preferences.json, whereas
        /// Essentials can keep separate named stores.
        /// </summary>
        public static bool ContainsKey(string key) => Store.Read(d => d.ContainsKey(key));

        public static void Remove(string key) => Store.Update(d => d.Remove(key));

        public static void Clear() => Store.Update(d => { d.RemoveAll(); return true; });

        public static void Set(string key, string value) => SetToken(key, value == null ? null : new JValue(value));
        public static void Set(string key, bool value) => SetToken(key, new JValue(value));
        public static void Set(string key, int value) => SetToken(key, new JValue(value));
        public static void Set(string key, long value) => SetToken(key, new JValue(value));
        public static void Set(string key, float value) => SetToken(key, new JValue(value));
        public static void Set(string key, double value) => SetToken(key, new JValue(value));
        /// <summary>
        /// Stored as an ISO 8601 round-trip string in the JSON file; Essentials keeps a DateTime as
        /// the long from ToBinary.
        /// </summary>
        public static void Set(string key, DateTime value) => SetToken(key, new JValue(value.ToString("o", CultureInfo.InvariantCulture)));

        public static string Get(string key, string defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.String ? (string)t : null);
        public static bool Get(string key, bool defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.Boolean ? (bool?)t : null);
        public static int Get(string key, int defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.Integer ? (int?)t : null);
        public static long Get(string key, long defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.Integer ? (long?)t : null);
        public static float Get(string key, float defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.Float || t.Type == JTokenType.Integer ? (float?)t : null);
        public static double Get(string key, double defaultValue) => GetValue(key, defaultValue, t => t.Type == JTokenType.Float || t.Type == JTokenType.Integer ? (double?)t : null);
        public static DateTime Get(string key, DateTime defaultValue) => GetValue(key, defaultValue, t =>
            t.Type == JTokenType.String && DateTime.TryParse((string)t, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : (DateTime?)null);

        // Setting null removes the key, as on the phones.
        private static void SetToken(string key, JToken value) => Store.Update(d =>
        {
            if (value == null)
                d.Remove(key);
            else
                d[key] = value;
            return true;
        });

        // A missing key, or a value stored with another type, gives the default.
        private static T GetValue<T>(string key, T defaultValue, Func<JToken, T?> convert) where T : struct =>
            Store.Read(d => d.TryGetValue(key, out var token) ? convert(token) ?? defaultValue : defaultValue);

        private static string GetValue(string key, string defaultValue, Func<JToken, string> convert) =>
            Store.Read(d => d.TryGetValue(key, out var token) ? convert(token) ?? defaultValue : defaultValue);
    }
}
