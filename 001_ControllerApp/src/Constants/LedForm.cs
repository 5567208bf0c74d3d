namespace ControllerApp.Entities
{
    /// <summary>
    /// LED indication scheme; the value is the byte sent to the controller. Default (zero) is
    /// what a control point holds before a scheme is chosen.
    /// </summary>
    public enum LedForm
    {
        Default = 0,
        Scheme1 = 1,
        Scheme2 = 2,
        Scheme3 = 3,
        Scheme4 = 4,
        Scheme5 = 5
    }
}
