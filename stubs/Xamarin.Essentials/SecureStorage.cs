// Stand-in for Xamarin.Essentials (not served here): SecureStorage kept as PLAIN, unencrypted JSON in securestorage.json in the app's data folder.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly JsonFileStore Store = new JsonFileStore("securestorage.json");

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            return Task.FromResult(Store.Read(d => d.TryGetValue(key, out var t) && t.Type == JTokenType.String ? (string)t : null));
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentNullException(nameof(key));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            Store.Update(d => d[key] = value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Update(d => d.Remove(key));

        public static void RemoveAll() => Store.Update(d => { d.RemoveAll(); return true; });
    }
}
