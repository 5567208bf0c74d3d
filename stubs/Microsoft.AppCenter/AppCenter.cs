// Stand-in for Microsoft.AppCenter (not served here): AppCenter.Start configures the SDK with the app secret and starts the given services (Analytics, Crashes).
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> StartedServices = new List<Type>();

        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            if (string.IsNullOrEmpty(appSecret))
            {
                Console.Error.WriteLine("[appcenter] App secret is empty; App Center is not started.");
                return;
            }
            Configured = true;
            lock (StartedServices)
            {
                foreach (var service in services)
                    if (!StartedServices.Contains(service)) StartedServices.Add(service);
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    // The analytics service; started through AppCenter.Start, it tracks nothing the app asks of it here.
    public static class Analytics
    {
    }
}
