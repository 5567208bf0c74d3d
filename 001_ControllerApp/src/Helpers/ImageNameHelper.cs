namespace ControllerApp.Helpers
{
    public static class ImageNameHelper
    {
        /// <summary>
        /// Icons for the side menu entries, all from the "sidemenu_" image set.
        /// </summary>
        public static string ControlPanel = "sidemenu_home.png";
        public static string ResourcesLimits = "sidemenu_limits.png";
        public static string ControlPoints = "sidemenu_control_point.png";
        public static string KeyUsers = "sidemenu_key_users.png";
        public static string Groups = "sidemenu_groups.png";
        public static string AccessRights = "sidemenu_access_rights.png";
        public static string OnlineMonitor = "sidemenu_monitor.png";
        public static string Reports = "sidemenu_reports.png";
        public static string Tools = "sidemenu_tools.png";
        public static string Settings = "sidemenu_settings.png";
        public static string About = "sidemenu_info.png";

        public static string AddIconWhite = "ic_add_white.png";
        public static string ArrowRight = "ic_arrow_right.png";
        public static string RouterIcon = "ic_router485.png";
        public static string RouterLanOn = "ic_lanOn.png";
        public static string RouterLanOff = "ic_lanOff.png";
        public static string ClockIcon = "ic_clock.png";

        /// <summary>
        /// These have no extension and come in light and "_black" (dark) pairs.
        /// </summary>
        public static string Info = "ic_info";
        public static string InfoDark = "ic_info_black";
        public static string Help = "ic_help";
        public static string HelpDark = "ic_help_black";

        public static string CloneIconWhite = "ic_clone_icon.png";
        public static string DelIconWhite = "ic_del_icon.png";
        public static string RenameIconWhite = "ic_rename_icon.png";

        public static string UserImagePlaceholder = "ic_photo_placeholder.png";
        /// <summary>
        /// Compared case-insensitively in ModelsHelper.UpdateImageForUser to decide whether a user
        /// image is this placeholder.
        /// </summary>
        public static string UserImagePlaceholderLarge = "resource://ControllerApp.Resources.Images.image_placeholder.png";

        public static string NewKey = "ic_new_key.png";
        public static string KeySet = "ic_key_set.png";
        /// <summary>
        /// Key state icons: set, not set, blocked and expired.
        /// </summary>
        public static string KeyNotSet = "ic_key_notset.png";
        public static string KeyBlocked = "ic_key_blocked.png";

        public static string KeyExpired = "ic_key_expired.png";

        /// <summary>
        /// Online/offline pairs for the connection indicators follow, including Wi-Fi, cloud, 485
        /// and standalone.
        /// </summary>
        public static string WifiOnline = "ic_wifi_online.png";
        public static string WifiOffline = "ic_wifi_offline.png";

        public static string OneWay = "ic_1way.png";
        public static string TwoWay = "ic_2way.png";
        public static string Turnstile = "ic_turnst.png";

        public static string WiFi = "ic_wifi.png";

        public static string CloudOnline = "ic_cloud_online.png";
        public static string CloudOffline = "ic_cloud_offline.png";
        public static string Protocol485Online = "ic_485_online.png";
        public static string Protocol485Offline = "ic_485_offline.png";

        /// <summary>
        /// This is the only SVG entry. The others are PNG files or names without an extension.
        /// </summary>
        public static string ChevronDown = "resource://ControllerApp.Resources.Images.chevron-down.svg";
        public static string ShareIcon = "ic_share.png";
        public static string OkAction = "ic_action_ok.png";
        public static string SplashLogo = "ic_ring_evviren.png";

        /// <summary>
        /// Wizard images. Entries ending "_1" and "_0" form on/off pairs for the standalone and
        /// network choices.
        /// </summary>
        public static string WizardDirectImage = "resource://ControllerApp.Resources.Images.Phone2Contr.png";
        public static string LockOpen = "resource://ControllerApp.Resources.Images.lock_open.png";
        public static string LockClosed = "resource://ControllerApp.Resources.Images.lock_closed.png";

        public static string WizardStandaloneOn = "resource://ControllerApp.Resources.Images.Standalonefull_1.png";
        public static string WizardStandaloneOff = "resource://ControllerApp.Resources.Images.Standalonefull_0.png";

        public static string WizardNetworkOn = "resource://ControllerApp.Resources.Images.Networkfull_1.png";
        public static string WizardNetworkOff = "resource://ControllerApp.Resources.Images.Networkfull_0.png";

        public static string WizardDoorFinish = "resource://ControllerApp.Resources.Images.Door.png";
        public static string WizardOk = "resource://ControllerApp.Resources.Images.OK.png";
        /// <summary>
        /// These wizard names carry no extension or resource prefix, unlike the embedded wizard
        /// images above.
        /// </summary>
        public static string WizardConnection = "wizard_connection";
        public static string WizardDeviceConnection = "wizard_device_connection";
        public static string WizardTcp = "wizard_tcpip";
        public static string WizardFinish = "wizard_final";
        public static string WizardSelection = "wizard_selection";

        public static string TcpController = "resource://ControllerApp.Resources.Images.Contr_tcp.png";
        public static string ControllerToWiFi = "resource://ControllerApp.Resources.Images.Contr2WiFi.png";

        public static string StandaloneOnline = "ic_standalone_online.png";
        public static string StandaloneOffline = "ic_standalone_offline.png";

        /// <summary>
        /// Extension-less action icons, with "_dark" and "_white" variants where a second color is
        /// needed.
        /// </summary>
        public static string Delete = "ic_trash";
        public static string Share = "ic_share";
        public static string Globe = "ic_globe";
        public static string Gear = "ic_gear";
        public static string GearWhite = "ic_gear_white";
        public static string Filter = "ic_filter";
        public static string Close = "ic_cross_small";
        public static string CloseDark = "ic_cross_small_dark";

        /// <summary>
        /// Group action icons for block, unblock and the group menu.
        /// </summary>
        public static string GroupBlock = "ic_block";
        public static string GroupUnlock = "ic_unblock";
        public static string GroupMenu = "ic_group_menu";
        public static string MenuIcon = "ic_menu";
    }
}
