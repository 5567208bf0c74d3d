using System.ComponentModel;

namespace ControllerApp.Entities
{
    /// <summary>
    /// External reader type; the value is the byte sent to the controller. Description is the
    /// name shown in the reader list.
    /// </summary>
    public enum AccessMode
    {
        [Description("None")]
        None = 0,
        [Description("Wiegand 26")]
        Wiegand26 = 1,
        [Description("Wiegand 34")]
        Wiegand34 = 2,
        [Description("RS485")]
        RS485 = 3,
        [Description("P485")]
        P485 = 4
    }
}
