// Stand-in for Xamarin.Essentials (not served here): Geolocation reads the phone's position from location.json in the app's data folder; without that file location services count as off.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only Low here; Essentials also has Default, Lowest, Medium, High and Best.
    /// </summary>
    public enum GeolocationAccuracy
    {
        Low
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            Accuracy = accuracy;
            Timeout = timeout;
        }

        internal GeolocationAccuracy Accuracy { get; }
        internal TimeSpan Timeout { get; }
    }

    public class Location
    {
        internal Location(double latitude, double longitude, double? altitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }
    }

    public static class Geolocation
    {
        private static readonly JsonFileStore Store = new JsonFileStore("location.json");

        // location.json: {"Latitude": 55.75, "Longitude": 37.62, "Altitude": 150}. No file (or no coordinates) = location services off.
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Accuracy and timeout are ignored here, whereas Essentials waits up to the timeout
            // for a fix of that accuracy.
            var location = Store.Read(d =>
            {
                var lat = d["Latitude"];
                var lon = d["Longitude"];
                if (lat == null || lon == null || !IsNumber(lat) || !IsNumber(lon))
                    return null;
                var alt = d["Altitude"];
                return new Location((double)lat, (double)lon, alt != null && IsNumber(alt) ? (double)alt : (double?)null);
            });

            if (location == null)
                throw new FeatureNotEnabledException("Location services are not enabled on this device (no location.json in the app's data folder).");
            return Task.FromResult(location);
        }

        private static bool IsNumber(JToken t) => t.Type == JTokenType.Float || t.Type == JTokenType.Integer;
    }
}
