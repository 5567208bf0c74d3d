/*
 * Numbers controller event kinds from 1 to 24: entry and exit grants by card or ViKey, denials,
 * door modes set from the app, door and tamper alarms, synchronization, time and master-card
 * events, mode switches and antipassback. No member has the value 0, so a default-initialized
 * field matches none of them.
 */
namespace ControllerApp.Models.Controller
{
    public enum ControllerEventType
    {
        CardEntryGranted = 1,
        ViKeyEntryGranted = 2,
        CardExitGranted = 3,
        VikeyExitGranted = 4,
        UserRightExpired = 5,
        DeniedBySchedule = 6,
        UnknownKeyId = 7,
        OneEntryByApp = 8,
        FreeEntryModeByApp = 9,
        BlockEntryModeByApp = 10,
        OpenByButton = 11,
        DoorClosed = 12,
        DoorNotClosed = 13,
        DoorBreakAlarm = 14,
        TamperAlarm = 15,
        AuthenticationError = 16,
        UserSynchronization = 17,
        ScheduleSynchronization = 18,
        TimeSet = 19,
        MasterCardCreated = 20,
        EnableStandardMode = 21,
        EnableProtectedMode = 22,
        AntipassbackEnter = 23,
        AntipassbackExit = 24,
    }
}
