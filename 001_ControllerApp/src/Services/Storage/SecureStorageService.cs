/*
 * Wraps Xamarin.Essentials SecureStorage with an in-memory cache held by each instance. Writes put
 * the typed object in the cache and persist a string: ToString for simple types, JSON for
 * everything else. Reads serve the cache first, then parse the stored string and cache the result.
 * Writing null, Remove and Clear evict the cache and the store together.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ControllerApp.Extensions;
using ControllerApp.Interfaces.Storage;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace ControllerApp.Services.Storage
{
    public class SecureStorageService : ISecureStorageService
    {
        private readonly ConcurrentDictionary<string, object> _inMemoryCache = new ConcurrentDictionary<string, object>();
        public async Task SetAsync<T>(string key, T value)
        {
            // A null value means delete, so later reads return their default.
            if (value == null)
            {
                _inMemoryCache.TryRemove(key, out _);
                SecureStorage.Remove(key);
                return;
            }
            
            // The cache is filled before the awaited write, so reads see the value at once, even
            // while persisting is still pending.
            _inMemoryCache[key] = value;
            
            await SecureStorage.SetAsync(key, typeof(T).IsSimpleType() 
                ? value.ToString() 
                : JsonConvert.SerializeObject(value));
        }

        public async Task<T> GetAsync<T>(string key, T defaultValue = default)
        {
            if (_inMemoryCache.TryGetValue(key, out var cachedValue))
            {
                // The cache holds the object as written, so a key must be read with the same T it
                // was stored with, or the cast throws InvalidCastException.
                return (T)cachedValue;
            }

            var stringValue = await SecureStorage.GetAsync(key);
            // Blank or whitespace strings count as missing. They are not cached, so each such read
            // goes back to SecureStorage.
            if (string.IsNullOrWhiteSpace(stringValue))
            {
                return defaultValue;
            }

            if (typeof(T).IsSimpleType())
            {
                // Convert.ChangeType parses the text that ToString produced on write. Text it
                // cannot parse throws instead of yielding the default.
                var pref = (T) Convert.ChangeType(stringValue, typeof(T));
                _inMemoryCache[key] = pref;
                return pref;
            }
            else
            {
                var pref = JsonConvert.DeserializeObject<T>(stringValue);
                // JSON that deserializes to null, such as the literal null, falls through to the
                // default and is not cached.
                if (pref != null)
                {
                    _inMemoryCache[key] = pref;
                    return pref;
                }
            }

            return defaultValue;
        }

        public Task Remove(string key)
        {
            _inMemoryCache.TryRemove(key, out _);
            SecureStorage.Remove(key);
            return Task.CompletedTask;
        }

        public Task Clear()
        {
            _inMemoryCache.Clear();
            SecureStorage.RemoveAll();
            return Task.CompletedTask;
        }

        public async Task<bool> Contains(string key)
        {
            if (_inMemoryCache.ContainsKey(key))
            {
                return true;
            }

            // A whitespace-only stored value counts as absent, matching GetAsync.
            return !string.IsNullOrWhiteSpace(await SecureStorage.GetAsync(key));
        }

        public async Task<bool> Contains<T>(string key)
        {
            // Checks presence first, then goes through GetAsync so stored values that read as null
            // count as missing.
            if (!await Contains(key))
            {
                return false;
            }

            return await this.GetAsync<T>(key) != null;
        }
    }
}
