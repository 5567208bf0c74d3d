// Stand-in for Xamarin.Essentials (not served here): DeviceDisplay.KeepScreenOn kept as a flag and shown on the host screen when it changes.
namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        private static volatile bool _keepScreenOn;

        public static bool KeepScreenOn
        {
            get => _keepScreenOn;
            set
            {
                if (_keepScreenOn == value)
                    return;
                _keepScreenOn = value;
                HostScreen.Show?.Invoke($"[display] keep screen on: {(value ? "on" : "off")}");
            }
        }
    }
}
