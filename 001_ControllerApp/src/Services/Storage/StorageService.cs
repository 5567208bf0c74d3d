/*
 * Key-value storage over Xamarin.Essentials Preferences, with an in-memory dictionary in front.
 * Set writes to both the cache and Preferences, storing simple types natively and anything else as
 * JSON. Get serves from the cache when it can; otherwise it reads Preferences and caches the
 * result. Remove and Clear act on both stores, while Contains asks only Preferences.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using Xamarin.Essentials;
using System.Threading.Tasks;
using ControllerApp.Extensions;
using ControllerApp.Interfaces.Storage;

namespace ControllerApp.Services.Storage
{
  public class StorageService : IStorageService, IGenericStorage
  {
    private readonly ConcurrentDictionary<string, object> _inMemoryCache = new ConcurrentDictionary<string, object>();

    public void Set<T>(
      string key,
      T value)
    {
      // A null value deletes the key from both stores instead of storing null.
      if (value is null)
      {
        _inMemoryCache.TryRemove(key, out _);
        Preferences.Remove(key);
        return;
      }

      // The cache keeps the original object, so later Gets in this session return it without the
      // conversions below.
      _inMemoryCache[key] = value;

      if (typeof(T).IsSimpleType())
      {
        // A decimal is stored as a double, so 1.25m becomes 1.25. Any type code not listed throws
        // ArgumentOutOfRangeException.
        switch (Convert.GetTypeCode(value))
        {
          case TypeCode.Double:
          case TypeCode.Decimal:
            Preferences.Set(key, Convert.ToDouble(value));
            break;

          case TypeCode.Single:
            Preferences.Set(key, Convert.ToSingle(value));
            break;

          case TypeCode.String:
            Preferences.Set(key, Convert.ToString(value));
            break;

          case TypeCode.Boolean:
            Preferences.Set(key, Convert.ToBoolean(value));
            break;

          case TypeCode.Int32:
            Preferences.Set(key, Convert.ToInt32(value));
            break;

          case TypeCode.DateTime:
            Preferences.Set(key, Convert.ToDateTime(value));
            break;

          case TypeCode.Int64:
            Preferences.Set(key, Convert.ToInt64(value));
            break;

          default:
            throw new ArgumentOutOfRangeException();
        }
      }
      else
      {
        // Reference loops are skipped instead of making serialization fail.
        var json = JsonConvert.SerializeObject(value, new JsonSerializerSettings
        {
          ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        });

        Preferences.Set(key, json);
      }
    }

    public T Get<T>(
      string key,
      T defaultValue = default)
    {
      // The cached object is cast directly to T, so it must have been stored as that type.
      if (_inMemoryCache.TryGetValue(key, out var cachedValue))
        return (T)cachedValue;

      var result = defaultValue;

      if (typeof(T).IsSimpleType())
      {
        // Each branch caches what it read, including defaultValue when the key is absent from
        // Preferences.
        switch (Type.GetTypeCode(typeof(T)))
        {
          case TypeCode.Double:
          case TypeCode.Decimal:
            // Preferences holds decimals as doubles, so the value read is converted back to T with
            // ChangeType.
            _inMemoryCache[key] = result = (T)Convert.ChangeType(Preferences.Get(key, Convert.ToDouble(defaultValue)), typeof(T));
            break;

          case TypeCode.Single:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToSingle(defaultValue));
            break;

          case TypeCode.String:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToString(defaultValue));
            break;

          case TypeCode.Boolean:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToBoolean(defaultValue));
            break;

          case TypeCode.Int32:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToInt32(defaultValue));
            break;

          case TypeCode.DateTime:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToDateTime(defaultValue));
            break;

          case TypeCode.Int64:
            _inMemoryCache[key] = result = (T)(object)Preferences.Get(key, Convert.ToInt64(defaultValue));
            break;

          default:
            throw new ArgumentOutOfRangeException();
        }

        return result;
      }

      // Other types are read back as JSON. A missing key returns defaultValue, which is not
      // cached.
      var json = Preferences.Get(key, null);

      if (json is not null)
      {
        result = JsonConvert.DeserializeObject<T>(json);
        _inMemoryCache[key] = result;

        return result;
      }

      return result;
    }

    public Task Remove(string key)
    {
      _inMemoryCache.TryRemove(key, out _);
      Preferences.Remove(key);

      return Task.CompletedTask;
    }

    public Task Clear()
    {
      _inMemoryCache.Clear();
      Preferences.Clear();
      return Task.CompletedTask;
    }

    public Task<bool> Contains(string key)
    {
      // Only Preferences is consulted, so a default that Get cached for a missing key does not
      // count.
      return Task.FromResult(Preferences.ContainsKey(key));
    }
  }
}
