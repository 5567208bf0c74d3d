/*
 * Converts the app's enums into localized display texts from AppResource, and converts access
 * rights between the AccessRightsAction enum and booleans. Each method is a single switch over one
 * value with no shared state, so calls can come in any order. Unlisted values are handled in three
 * ways: most text mappers return an empty string, GetEventText returns the Unknown text, and the
 * report, LED scheme, controller work mode and APB mappers throw ArgumentOutOfRangeException. The
 * ControllerWorkMode helpers together give a mode's name, which settings apply to it and its
 * connection state.
 */
using ControllerApp.Constants;
using ControllerApp.Entities;
using ControllerApp.Models;
using ControllerApp.Models.Controller;
using ControllerApp.Resources;
using System;

namespace ControllerApp.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Three-state mapping for a nullable permission: true gives Edit, false gives View and
        /// null gives Disable. ToNullableBool undoes it for exactly these three values, so a
        /// nullable flag survives a round trip.
        /// </summary>
        public static AccessRightsAction ToAccessRights(this bool? value)
        {
            if (value.HasValue)
            {
                return value.Value ?
                    AccessRightsAction.Edit : AccessRightsAction.View;
            }

            return AccessRightsAction.Disable;
        }

        /// <summary>
        /// Two-state mapping for a right that is only on or off: true gives Enable and false gives
        /// Disable. ToBool reverses it, because Enable is not Disable and so reads back as true.
        /// </summary>
        public static AccessRightsAction ToAccessRights(this bool value)
        {
            return value ?
                    AccessRightsAction.Enable : AccessRightsAction.Disable;
        }

        public static bool? ToNullableBool(this AccessRightsAction value)
        {
            // Values outside Edit, View and Disable, such as Enable, fall to the default and give
            // true. So Enable passed through here and back through ToAccessRights(bool?) comes out
            // as Edit.
            return value switch
            {
                AccessRightsAction.Edit => true,
                AccessRightsAction.View => false,
                AccessRightsAction.Disable => null,
                _ => true,
            };
        }

        public static bool ToBool(this AccessRightsAction value)
        {
            // Only Disable gives false, while Edit, View and Enable all give true. This works for
            // values from either ToAccessRights overload, but it drops the difference between Edit
            // and View.
            return value != AccessRightsAction.Disable;
        }

        public static string ToTextResource(this WorkMode value)
        {
            // Unlisted work modes give an empty label rather than an exception.
            return value switch
            {
                WorkMode.OneDirection => AppResource.OneDirection,
                WorkMode.TwoDirection => AppResource.TwoDirection,
                WorkMode.TurrnstileMode => AppResource.TurrnstileMode,
                _ => string.Empty,
            };
        }

        public static string ToDescriptionResource(this WorkMode value)
        {
            // Each resource lookup is coalesced to an empty string, so the three known modes yield
            // "" instead of null when a description resource is missing, matching the unlisted
            // case.
            return value switch
            {
                WorkMode.OneDirection => AppResource.WorkModeOneWay ?? "",
                WorkMode.TwoDirection => AppResource.WorkModeTwoWay ?? "",
                WorkMode.TurrnstileMode => AppResource.WorkModeTurnstile ?? "",
                _ => string.Empty,
            };
        }

        public static string ToTextResource(this KeyType value)
        {
            // Only StandardId has a text, and every other KeyType gives an empty string.
            // KeyTypeDescription follows the same single-case pattern for the longer description.
            return value switch
            {
                KeyType.StandardId => AppResource.StandardId,
                _ => string.Empty,
            };
        }

        public static string ToDescriptionResource(this RelayMode value)
        {
            // Gives the long description for the relay mode. ToTextResource(RelayMode) gives the
            // short name for the same two modes, and both return an empty string for anything
            // else.
            return value switch
            {
                RelayMode.ImpulseMode => AppResource.ImpulseModeDescription,
                RelayMode.MonostableMode => AppResource.MonostableModeDescription,
                _ => string.Empty,
            };
        }


        public static string ToTextResource(this RelayMode value)
        {
            return value switch
            {
                RelayMode.ImpulseMode => AppResource.ImpulseMode,
                RelayMode.MonostableMode => AppResource.MonostableMode,
                _ => string.Empty,
            };
        }


        public static string ToTextResource(this Entities.EventType value)
        {
            // User events are labelled with the KeyUser text, the same text GetReportOptionName
            // shows for the KeyUser picker.
            return value switch
            {
                Entities.EventType.All => AppResource.All,
                Entities.EventType.System => AppResource.System,
                Entities.EventType.User => AppResource.KeyUser,
                _ => string.Empty,
            };
        }

        public static string KeyTypeDescription(this KeyType value)
        {
            return value switch
            {
                KeyType.StandardId => AppResource.StandardIdDescription,
                _ => string.Empty,
            };
        }


        /// <summary>
        /// Several codes share or borrow texts: UnknownKeyId shows the generic AccessDenied text.
        /// Codes not listed show Unknown rather than an empty string.
        /// </summary>
        public static string GetEventText(this ControllerEventType eventValue)
        {
            return eventValue switch
            {
                ControllerEventType.CardEntryGranted => AppResource.Card_entry_Granted,
                ControllerEventType.ViKeyEntryGranted => AppResource.ViKey_entry_Granted,
                ControllerEventType.CardExitGranted => AppResource.Card_exit_Granted,
                ControllerEventType.VikeyExitGranted => AppResource.ViKey_exit_Granted,
                ControllerEventType.UserRightExpired => AppResource.User_right_expired,
                ControllerEventType.DeniedBySchedule => AppResource.Denied_by_schedule,
                ControllerEventType.UnknownKeyId => AppResource.AccessDenied,
                ControllerEventType.OneEntryByApp => AppResource.One_entry_by_APP,
                ControllerEventType.FreeEntryModeByApp => AppResource.Free_Entry_mode_by_APP,
                ControllerEventType.BlockEntryModeByApp => AppResource.Block_Entry_mode_by_APP,
                ControllerEventType.OpenByButton => AppResource.Open_by_button,
                ControllerEventType.DoorClosed => AppResource.Door_Closed,
                ControllerEventType.DoorNotClosed => AppResource.Door_not_closed,
                ControllerEventType.DoorBreakAlarm => AppResource.Door_break_Alarm,
                ControllerEventType.TamperAlarm => AppResource.Tamper_Alarm,
                ControllerEventType.AuthenticationError => AppResource.Authentication_error,
                ControllerEventType.UserSynchronization => AppResource.User_synchronization,
                ControllerEventType.ScheduleSynchronization => AppResource.Schedule_synchronization,
                ControllerEventType.TimeSet => AppResource.Time_set,
                ControllerEventType.MasterCardCreated => AppResource.Master_card_created,
                ControllerEventType.EnableStandardMode => AppResource.Enable_standard_mode,
                ControllerEventType.EnableProtectedMode => AppResource.Enable_protected_mode,
                ControllerEventType.AntipassbackEnter => AppResource.AntipassbackEnter,
                ControllerEventType.AntipassbackExit => AppResource.AntipassbackExit,
                _ => AppResource.Unknown,
            };
        }

        public static string Annotations(this AccessMode value)
        {
            // Wiegand26 and Wiegand34 share one annotation. P485 returns its name resource as its
            // annotation, so for P485 this gives the same string as GetAccessModeText.
            return value switch
            {
                AccessMode.None => AppResource.NoneAnnotation,
                AccessMode.Wiegand26 => AppResource.WiegandAnnotation,
                AccessMode.Wiegand34 => AppResource.WiegandAnnotation,
                AccessMode.P485 => AppResource.P485,
                _ => string.Empty,
            };
        }

        public static string GetAccessModeText(this AccessMode value)
        {
            return value switch
            {
                AccessMode.None => AppResource.None,
                AccessMode.Wiegand26 => AppResource.Wiegand26,
                AccessMode.Wiegand34 => AppResource.Wiegand34,
                AccessMode.P485 => AppResource.P485,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Security is inferred only from whether a password is present: null or "" gives
        /// Open, and any other string gives WPA.
        /// </summary>
        public static WiFiSecurity ToWiFiSecurity(this string controlPointWiFiPassword)
        {
            return string.IsNullOrEmpty(controlPointWiFiPassword) ? WiFiSecurity.Open : WiFiSecurity.WPA;
        }




        public static string GetReportOptionName(this ReportPickerType type)
        {
            // Gives the label of the report filter for each picker type. Any value outside the
            // five listed throws ArgumentOutOfRangeException, which carries the offending value.
            return type switch
            {
                ReportPickerType.Event => AppResource.EventType,
                ReportPickerType.Department => AppResource.Department,
                ReportPickerType.Location => AppResource.Location,
                ReportPickerType.ControlPoint => AppResource.ControlPoint,
                ReportPickerType.KeyUser => AppResource.KeyUser,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static string GetReportsAllOption(this ReportPickerType type)
        {
            // Gives the text of the "all" choice for each picker. Event uses the generic All text,
            // while the other pickers have their own plural texts.
            return type switch
            {
                ReportPickerType.Event => AppResource.All,
                ReportPickerType.Department => AppResource.AllDepartments,
                ReportPickerType.Location => AppResource.AllLocations,
                ReportPickerType.ControlPoint => AppResource.AllControlPoints,
                ReportPickerType.KeyUser => AppResource.AllKeyUsers,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static string GetLedSchemeName(this LedForm type)
        {
            // Gives names for the five LED schemes. Any other LedForm value, including a number
            // cast to the enum outside its defined members, throws.
            return type switch
            {
                LedForm.Scheme1 => AppResource.Scheme1,
                LedForm.Scheme2 => AppResource.Scheme2,
                LedForm.Scheme3 => AppResource.Scheme3,
                LedForm.Scheme4 => AppResource.Scheme4,
                LedForm.Scheme5 => AppResource.Scheme5,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static string GetControllerWorkModeName(this ControllerWorkMode type)
        {
            // Gives the display name for each controller work mode. Unlisted modes throw here and
            // in the three helpers that follow, so a new mode has to be added to all four
            // switches.
            return type switch
            {
                ControllerWorkMode.Standalone => AppResource.Standalone,
                ControllerWorkMode.NetworkFixed => AppResource.NetworkFixed,
                ControllerWorkMode.Network485 => AppResource.Network485,
                ControllerWorkMode.CloudDhcp => AppResource.CloudDHCP,
                ControllerWorkMode.CloudFixed => AppResource.CloudFixed,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }
        public static bool NetworkSettingsAvailable(this ControllerWorkMode type)
        {
            // CloudDhcp is false while CloudFixed is true, so of the two cloud modes only the
            // fixed one reports network settings.
            return type switch
            {
                ControllerWorkMode.Standalone => false,
                ControllerWorkMode.NetworkFixed => true,
                ControllerWorkMode.Network485 => true,
                ControllerWorkMode.CloudDhcp => false,
                ControllerWorkMode.CloudFixed => true,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static bool NetworkConnectionOptionsAvailable(this ControllerWorkMode type)
        {
            // This is narrower than NetworkSettingsAvailable because CloudFixed is false here, so
            // only NetworkFixed and Network485 report connection options.
            return type switch
            {
                ControllerWorkMode.Standalone => false,
                ControllerWorkMode.NetworkFixed => true,
                ControllerWorkMode.Network485 => true,
                ControllerWorkMode.CloudDhcp => false,
                ControllerWorkMode.CloudFixed => false,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static ConnectionState GetConnectionState(this ControllerWorkMode type)
        {
            // Standalone maps to Direct, and both cloud modes collapse to Cloud, so the work mode
            // cannot be recovered from the returned ConnectionState.
            return type switch
            {
                ControllerWorkMode.Standalone => ConnectionState.Direct,
                ControllerWorkMode.NetworkFixed => ConnectionState.Network,
                ControllerWorkMode.Network485 => ConnectionState.P485,
                ControllerWorkMode.CloudDhcp => ConnectionState.Cloud,
                ControllerWorkMode.CloudFixed => ConnectionState.Cloud,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        public static string GetApbModeName(this APBMode type)
        {
            // APBMode.None is shown with the Disabled text.
            return type switch
            {
                APBMode.None => AppResource.Disabled,
                APBMode.Soft => AppResource.Apb_Soft,
                APBMode.Hard => AppResource.Apb_Hard,
                APBMode.Timed => AppResource.Apb_Timed,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }
    }
}
