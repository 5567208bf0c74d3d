/*
 * Binding converter that picks a color for a controller event type in report lists. Each listed
 * event maps to a fixed color and many events share one; an unlisted event type falls to white,
 * and a value that is not a ControllerEventType gets ColorsHelper.White instead. The mapping works
 * one way only.
 */
using System;
using ControllerApp.Helpers;
using ControllerApp.Models.Controller;
using Xamarin.Forms;

namespace ControllerApp.Converters.Reports
{
    public class ReportEventToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ControllerEventType eventType)
            {
                // Entry and exit events by card and by the other key type use two shared colors,
                // one for entries and one for exits; OpenByButton reuses the exit color.
                switch (eventType)
                {
                    case ControllerEventType.CardEntryGranted:
                        return Color.FromHex("#76FF03");
                    case ControllerEventType.ViKeyEntryGranted:
                        return Color.FromHex("#76FF03");
                    case ControllerEventType.CardExitGranted:
                        return Color.FromHex("#4CAF50");
                    case ControllerEventType.VikeyExitGranted:
                        return Color.FromHex("#4CAF50");
                    case ControllerEventType.UserRightExpired:
                        return Color.FromHex("#E91E63");
                    case ControllerEventType.DeniedBySchedule:
                        // The same color is reused below for DoorBreakAlarm, TamperAlarm and
                        // AuthenticationError.
                        return Color.FromHex("#f44336");
                    case ControllerEventType.UnknownKeyId:
                        return Color.FromHex("#F57F17");                    
                    // App-triggered modes, TimeSet and MasterCardCreated use the named Green,
                    // which differs from the hex greens above; the named Red is shared by
                    // BlockEntryModeByApp, DoorClosed and both antipassback events.
                    case ControllerEventType.OneEntryByApp:
                        return Color.Green;
                    case ControllerEventType.FreeEntryModeByApp:
                        return Color.Green;
                    case ControllerEventType.BlockEntryModeByApp:
                        return Color.Red;
                    case ControllerEventType.OpenByButton:
                        return Color.FromHex("#4CAF50");
                    case ControllerEventType.DoorClosed:
                        return Color.Red;
                    case ControllerEventType.DoorNotClosed:
                        return Color.FromHex("#F9A825");
                    case ControllerEventType.DoorBreakAlarm:
                        return Color.FromHex("#f44336");
                    case ControllerEventType.TamperAlarm:
                        return Color.FromHex("#f44336");
                    case ControllerEventType.AuthenticationError:
                        return Color.FromHex("#f44336");
                    // Both synchronization events share the named Yellow.
                    case ControllerEventType.UserSynchronization:
                        return Color.Yellow;
                    case ControllerEventType.ScheduleSynchronization:
                        return Color.Yellow;
                    case ControllerEventType.TimeSet:
                        return Color.Green;
                    case ControllerEventType.MasterCardCreated:
                        return Color.Green;
                    case ControllerEventType.EnableStandardMode:
                        return Color.FromHex("#FF8F00");
                    case ControllerEventType.EnableProtectedMode:
                        return Color.FromHex("#689F38");
                    case ControllerEventType.AntipassbackEnter:
                        return Color.Red;
                    case ControllerEventType.AntipassbackExit: 
                        return Color.Red;
                    // Color.White here and ColorsHelper.White below are two separate sources for
                    // the fallback color.
                    default:
                        return Color.White;
                }
            }

            return ColorsHelper.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is only for display, so a two-way binding through it would throw.
            throw new NotSupportedException();
        }
    }
}
