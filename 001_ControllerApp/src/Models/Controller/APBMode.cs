/*
 * Antipassback modes with explicit values from 0 (None) to 3 (Timed).
 */
namespace ControllerApp.Models.Controller
{
    public enum APBMode
    {
        None = 0,
        Soft = 1,
        Hard = 2,
        Timed = 3
    }
}
