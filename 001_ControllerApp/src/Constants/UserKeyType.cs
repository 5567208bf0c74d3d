using System.ComponentModel;

namespace ControllerApp.Constants
{
    /// <summary>
    /// Kind of key; the name is written in exported key cells ("RFID;12345") and Description is
    /// the key's title.
    /// </summary>
    public enum UserKeyType
    {
        [Description("RFID ID")]
        RFID,
        [Description("Pincode ID")]
        Pincode,
        [Description("viKey ID")]
        ViKey
    }
}
