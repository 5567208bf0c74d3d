/*
 * General-purpose extension helpers used across the app. They cover string casing and truncation,
 * hex formatting of bytes, cutting seconds or sub-second parts from dates and durations, mapping
 * the environment enum to a label or test, and a best-effort check that a device location can be
 * obtained.
 */
using ControllerApp.Constants;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ControllerApp.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Only the first character is upper-cased, using the current culture, and the rest is kept
        /// as is: "hello world" becomes "Hello world". Null and "" both return "".
        /// </summary>
        public static string FirstLetterToUpperCaseOrConvertNullToEmptyString(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            char[] a = s.ToCharArray();
            a[0] = char.ToUpper(a[0]);
            return new string(a);
        }

        public static bool IsNullOrEmpty<T>(this T[] data)
        {
            return data == null || !data.Any();
        }

        /// <summary>
        /// Each byte becomes two lowercase hex digits with no separators, so { 0x0A, 0xFF } gives
        /// "0aff". The builder is pre-sized to twice the byte count, which is the exact output
        /// length.
        /// </summary>
        public static string ByteArrayToString(this byte[] ba)
        {
            var stringBuilder = new StringBuilder(ba.Length * 2);
            // ReSharper disable once ForCanBeConvertedToForeach
            // ReSharper disable once LoopCanBeConvertedToQuery
            for (int i = 0; i < ba.Length; i++)
            {
                stringBuilder.AppendFormat("{0:x2}", ba[i]);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Trims a date's fractions of a second.
        /// </summary>
        public static DateTime TrimMilliseconds(this DateTime dt)
        {
            // The DateTime Kind is kept, so a UTC value stays UTC. For example, 10:15:42.678
            // becomes 10:15:42.000.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, 0, dt.Kind);
        }

        /// <summary>
        /// Trims a date's fractions of a minute.
        /// </summary>
        public static DateTime TrimSeconds(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 0, dt.Kind);
        }

        /// <summary>
        /// Trims a duration's fractions of a second.
        /// </summary>
        public static TimeSpan TrimMilliseconds(this TimeSpan time)
        {
            // Rebuilding from whole days, hours, minutes and seconds drops the remaining ticks:
            // 1.02:03:04.567 becomes 1.02:03:04.
            return new TimeSpan(time.Days, time.Hours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Trims a duration's fractions of a minute.
        /// </summary>
        public static TimeSpan TrimSeconds(this TimeSpan time)
        {
            return new TimeSpan(time.Days, time.Hours, time.Minutes, 0);
        }

        /// <summary>
        /// Null and "" are returned unchanged. With threeDots the dots are added after maxLength
        /// characters, so the result can be maxLength + 3 long: "abcdef" with 3 gives "abc...".
        /// </summary>
        public static string Truncate(this string value, int maxLength, bool threeDots = false)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (threeDots)
            {
                return value.Length <= maxLength ? value : value.Substring(0, maxLength) + "...";
            }

            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        public static bool IsLogsAvailabe(this ApplicationEnvironment env)
        {
            return true;
        }

        /// <summary>
        /// Production maps to "", and every other value maps to its enum name, for example
        /// "Staging".
        /// </summary>
        public static string GetEnvironmentString(this ApplicationEnvironment env)
        {
            if (env == ApplicationEnvironment.Production)
            {
                return string.Empty;
            }

            return env.ToString();
        }

        public static bool IsDev(this ApplicationEnvironment env) => env == ApplicationEnvironment.Development;

        public static bool IsStage(this ApplicationEnvironment env) => env == ApplicationEnvironment.Staging;

        public static bool IsProd(this ApplicationEnvironment env) => env == ApplicationEnvironment.Production;

        /// <summary>
        /// Asks for a low-accuracy fix with a two-second timeout. The result is true only when a
        /// location actually comes back.
        /// </summary>
        public static async Task<bool> IsGeolocationEnabled()
        {
            try
            {
                Location location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Low, TimeSpan.FromSeconds(2)));

                if (location != null)
                {
                    // Writes the coordinates to the console as a diagnostic side effect.
                    System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    return true;
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
