using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Helpers;
using ControllerApp.Interfaces;
using ControllerApp.Resources;
using ControllerSubModule.Device;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ControllerApp.Models.Controller;
using ISwipeItem = ControllerApp.Interfaces.ISwipeItem;

namespace ControllerApp.Models
{
    /// <summary>
    /// Представление контроллера 
    /// </summary>
    public class ControlPointVm : EntityViewModel<ControlPoint>, ISwipeItem
	{
        private string _name;

        /// <summary>
        /// Gets/sets lock mode.
        /// </summary>
        public bool LockMode { get; set; } = true;

        /// <summary>
        /// Gets/sets device name.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public int ConnectionPort { get; set; } = 2777;

        public double ColorLevel { get; set; } = 80;

		/// <summary>
		/// Gets/sets key access schedule.
		/// </summary>
		private KeyAccessScheduleVm _keyAccessSchedule;
		public KeyAccessScheduleVm KeyAccessSchedule
		{
			get => _keyAccessSchedule;
			set => SetProperty(ref _keyAccessSchedule, value);
		}

		/// <summary>
		/// Gets/sets location ID.
		/// </summary>
		public int? LocationId { get; set; }

        /// <summary>
		/// Gets/sets location.
		/// </summary>
		public LocationVm Location { get; set; }

        /// <summary>
        /// Gets/sets whether device row is swiped.
        /// </summary>
        public bool IsSwiped { get; set; }

        /// <summary>
        /// Gets/sets device id.
        /// </summary>
        public int Id { get; set; }

        private ConnectionMode? _originalConnectionModel;

		/// <summary>
		/// Включает временный прямой режим для контроллера
		/// </summary>
		public void EnableTemporaryDirectMode()
		{
			// Keeps the mode in use before switching, so ResetTemporaryDirect can restore it. A
			// second call before a reset keeps the first one's.
			_originalConnectionModel ??= ConnectionModeCode;
			ConnectionModeCode = ConnectionMode.Standalone;
		}

		/// <summary>
		/// Возвращает контроллер в исходный сетевой режим
		/// </summary>
		public void ResetTemporaryDirect()
		{
			// Without a saved mode, for example when no temporary mode was entered, the current
			// mode is kept as it is.
			if (_originalConnectionModel.HasValue)
			{
				ConnectionModeCode = _originalConnectionModel.Value;
			}

            // Clearing this makes IsTemporaryDirect false again.
            _originalConnectionModel = null;
        }

        public APBMode AntiPassBackMode { get; set; }

        public TimeSpan AntiPassBackTime { get; set; }

		/// <summary>
		/// Признак того, что контроллер может находится во временном прямом режиме
		/// </summary>
		public bool IsTemporaryDirect => _originalConnectionModel != null;

        /// <summary>
		/// Получает исходный режим
		/// </summary>
		/// <returns></returns>
        public ConnectionMode? GetOriginalDirectMode()
        {
            return _originalConnectionModel;
        }

		/// <summary>
		/// Gets/sets network connect mode.
		/// </summary>
		public ConnectionMode ConnectionModeCode { get; set; }

        /// <summary>
        /// Gets/sets work mode.
        /// </summary>
        public WorkMode WorkModeCode { get; set; }

        /// <summary>
        /// Gets/sets relay mode.
        /// </summary>
        public RelayMode RelayModeCode { get; set; }
        /// <summary>
        /// Gets/sets access mode.
        /// </summary>
        public AccessMode AccessModeCode { get; set; }

        public double? RelayImpulseTime { get; set; }

        public int? RelayDelayTime { get; set; }

        /// <summary>
        /// Gets/sets IP address.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets/sets network port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets/sets network mask.
        /// </summary>
        public string NetworkMask { get; set; }

        /// <summary>
        /// Gets/sets gate IP.
        /// </summary>
        public string GateIp { get; set; }

        /// <summary>
        /// Gets/sets DNS server address.
        /// </summary>
        public string Dns { get; set; }

        /// <summary>
        /// Gets/sets OTA service IP.
        /// </summary>
        public string OtaIp { get; set; }

        private string _connectionIp;
        private bool _isCloud;
        private ConnectionState _connectionState;
        private bool _doorSensor;
        private bool _buzzer;
        private bool _tamper;
        private bool _doorBreakAlarm;
        private string _wifiSsid;

        /// <summary>
        /// Gets/sets actual connection IP address.
        /// </summary>
        public string ConnectionIp
        {
            get => _connectionIp;
            set => SetProperty(ref _connectionIp, value);
        }

        /// <summary>
        /// Gets the cloud data connection.
        /// </summary>
        public bool IsCloud
        {
            get => _isCloud;
            // The state icon depends on IsCloud, so ActiveImage is raised as well.
            set => SetProperty(ref _isCloud, value, 
                () => RaisePropertyChanged(nameof(ActiveImage)));
        }

        /// <summary>
        /// Gets/sets connection state.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get => _connectionState;
            // The state icon depends on the connection state, so ActiveImage is raised as well.
            set => SetProperty(ref _connectionState, value,
                () => RaisePropertyChanged(nameof(ActiveImage)));
        }

        /// <summary>
        /// Gets/sets door sensor state.
        /// </summary>
        public bool DoorSensor
        {
            get => _doorSensor;
            set => SetProperty(ref _doorSensor, value);
        }

        /// <summary>
        /// Gets/sets buzzer state.
        /// </summary>
        public bool Buzzer
        {
            get => _buzzer;
            set => SetProperty(ref _buzzer, value);
        }

        /// <summary>
        /// Gets/sets tamper state.
        /// </summary>
        public bool Tamper
        {
            get => _tamper;
            set => SetProperty(ref _tamper, value);
        }

        /// <summary>
        /// Gets/sets door break alarm state.
        /// </summary>
        public bool DoorBreakAlarmOutControl
        {
            get => _doorBreakAlarm;
            set => SetProperty(ref _doorBreakAlarm, value);
        }

        /// <summary>
        /// Gets wifi SSID.
        /// </summary>
        public string WifiSSID
        {
            get => _wifiSsid;
            set => SetProperty(ref _wifiSsid, value);
        }

        /// <summary>
        /// Gets wifi password.
        /// </summary>
        public string WifiPassword { get; set; }

        /// <summary>
        /// Gets AP mode SSID.
        /// </summary>
        public string ApSSID { get; set; }

        /// <summary>
        /// Gets AP mode password.
        /// </summary>
        public string ApPassword { get; set; }

        private bool _entryReader;
        /// <summary>
        /// Gets/sets entry reader at direct mode.
        /// </summary>
        public bool EntryReader
        {
            get => _entryReader;
            set => SetProperty(ref _entryReader, value);
        }

        private LedForm _ledForm;

        /// <summary>
        /// Gets/sets LED behaviour form.
        /// </summary>
        public LedForm LedForm
        {
            get => _ledForm;
            set => SetProperty(ref _ledForm, value);
        }

        /// <summary>
        /// Gets/sets hex color.
        /// </summary>
        public string HexColor { get; set; }

        /// <summary>
        /// Gets built color.
        /// </summary>
        public Color Color
        {
            get
            {
                // An empty or missing hex value gives the platform default color instead of being
                // parsed.
                if (string.IsNullOrEmpty(HexColor))
                    return Color.Default;

                var color = Color.FromHex(HexColor);
                return color;
            }
        }

        private bool _isSelected;
        /// <summary>
        /// Gets/sets selected state.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        private bool _isChanged;

        /// <summary>
        /// Gets/sets this device is changed.
        /// </summary>
        public bool IsChanged
        {
            get => _isChanged;
            set => SetProperty(ref _isChanged, value);
        }

        public string DirectIp { get; set; }

        public uint SerialNumber { get; set; }

        public DeviceType Device { get; set; }


        public string DeviceVersion { get; set; }

        public Version GetVersion()
        {
            // A missing or unparsable version string gives null, so every feature check then
            // returns false.
            if (!Version.TryParse(DeviceVersion, out var version))
                return null;

            return version;
        }

        public bool IsDhcpAvailable()
        {
            return IsFeatureAvailable(Constants.Constants.Hardware.DhcpFeatureVersion);
        }

        public bool IsApbModeAvailable() => IsFeatureAvailable(Constants.Constants.Hardware.ApbModeFeatureVersion);

        public bool IsToggleNetworkAvailable() => IsFeatureAvailable(Constants.Constants.Hardware.ToggleNetworkFeatureVersion);

        public bool IsDiagnosticAvailable() => IsFeatureAvailable(Constants.Constants.Hardware.DiagnosticFeatureVersion);

        /// <summary>
        /// A feature is available when the firmware version is at or above the required one; for
        /// example, 1.2.0 passes a 1.2 requirement and 1.1.9 does not.
        /// </summary>
        private bool IsFeatureAvailable(Version requiredVersion)
        {
            var version = GetVersion();
            if (version == null)
                return false;

            return version >= requiredVersion;
        }

        /// <summary>
        /// Returns true if IP is set to DHCP.
        /// </summary>
        public bool IsDhcp =>
            !string.IsNullOrEmpty(IpAddress) &&
            IpAddress.Equals("0.0.0.0", StringComparison.OrdinalIgnoreCase);

        public string NtpServer { get; set; }

        public short NtpInterval { get; set; }

        public bool UseNtp { get; set; }

        public MemoryInfo Memory { get; set; }

        private bool _revertedByteOrder;

        /// <summary>
        /// Gets/sets wiegand source reverted byte order.
        /// </summary>
        public bool RevertedByteOrder
        {
            get => _revertedByteOrder;
            set => SetProperty(ref _revertedByteOrder, value);
        }

        private bool _protocol485;

        /// <summary>
        /// Gets/sets RS485 protocol usage.
        /// </summary>
        public bool Protocol485
        {
            get => _protocol485;
            // The state icon depends on RS485 use, so ActiveImage is raised as well.
            set => SetProperty(ref _protocol485, value, 
                () => RaisePropertyChanged(nameof(ActiveImage)));
        }

        /// <summary>
        /// Gets/sets master controller ID.
        /// </summary>
        public int? MasterControllerId { get; set; }

        /// <summary>
        /// Gets/sets master controller.
        /// </summary>
        public ControlPointVm MasterController { get; set; }

        public string MasterControllerIp { get; set; }

        public int? MasterControllerPort { get; set; }

        public uint? MasterSerialNumber { get; set; }

        /// <summary>
        /// Computed on each read; setters of the inputs raise its change. ConnectionModeCode,
        /// DirectIp and Device have plain setters and raise nothing.
        /// </summary>
        public string ActiveImage => GetStateIcon();

        public List<KeyAccessBindControlPoint> KeyAccessBindings { get; set; }

        public ControllerException Error { get; set; }

        /// <summary>
        /// Checks run in order: standalone with a direct IP, then the LRE2RS485 device, then RS485,
        /// then cloud, and Wi-Fi as the fallback. A cloud device in a state other than Cloud or
        /// Offline falls through to the Wi-Fi icon.
        /// </summary>
        private string GetStateIcon()
        {
            // Standalone mode with no DirectIp is not shown as standalone and falls to the later
            // checks.
            if (ConnectionModeCode == ConnectionMode.Standalone && !string.IsNullOrEmpty(DirectIp))
            {
                if (ConnectionState == ConnectionState.Direct)
                    return ImageNameHelper.StandaloneOnline;

                return ImageNameHelper.StandaloneOffline;
            }
            else
            {
                if (Device == DeviceType.LRE2RS485)
                {
                    if (ConnectionState != ConnectionState.Network)
                        return ImageNameHelper.RouterLanOff;

                    return ImageNameHelper.RouterLanOn;
                }
                else if (Protocol485 && (ConnectionState == ConnectionState.P485 || ConnectionState == ConnectionState.Offline))
                {
                    if (ConnectionState != ConnectionState.Offline)
                        return ImageNameHelper.Protocol485Online;

                    return ImageNameHelper.Protocol485Offline;
                }
                else if (IsCloud && (ConnectionState == ConnectionState.Cloud || ConnectionState == ConnectionState.Offline))
                {
                    if (ConnectionState != ConnectionState.Offline)
                        return ImageNameHelper.CloudOnline;

                    return ImageNameHelper.CloudOffline;
                }
            }

            if (ConnectionState != ConnectionState.Offline)
                return ImageNameHelper.WifiOnline;

            return ImageNameHelper.WifiOffline;

        }

        /// <summary>
        /// Occupied?
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
    }

    public static class ControlPointExtensions
    {
        /// <summary>
        /// Impulse mode falls back to 0.5 when unset; every other mode uses the delay time, or 3
        /// when unset.
        /// </summary>
        public static double GetImpulseOrDelayTime(this ControlPointVm model)
        {
            if (model.RelayModeCode == RelayMode.ImpulseMode)
                return model.RelayImpulseTime ?? 0.5;
            else
                return model.RelayDelayTime ?? (double)3;
        }

        /// <summary>
        /// Return 'On' or 'Off'.
        /// </summary>
        public static string ToOnOff(this bool val) => val ? AppResource.ON : AppResource.OFF;

        /// <summary>
        /// Return "Inside" or "Outside".
        /// </summary>
        public static string ToInternalExternal(this bool val) => val ? AppResource.Inside : AppResource.Outside;
    }
}
