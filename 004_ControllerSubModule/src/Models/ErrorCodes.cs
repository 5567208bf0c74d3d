namespace ControllerSubModule.Models
{
    /// <summary>
    /// The cloud's error codes. Each name other than None is a key of ErrorResource.
    /// </summary>
    public enum ErrorCodes
    {
        None = 0,
        UnknownError = 1,
        RequestError = 2,
        AccessError = 3,
        WrongEmail = 4,
        WrongPassword = 5,
        EmailAlreadyInUse = 6,
        UsernameExist = 7,
        EmailSendError = 8,
        PasswordRecoveryError = 9,
        ViKeyLimitReached = 10,
        ViKeyNotFound = 11,
        InvalidViKey = 12,
        FirmwareNotFound = 13,
        DeviceModelNotFound = 14,
    }

    public interface IErrorCodeData
    {
        bool Status { get; set; }
        ErrorCodes Error { get; set; }
    }
}
