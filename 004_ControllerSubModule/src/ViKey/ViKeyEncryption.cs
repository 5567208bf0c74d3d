/*
 * Holds two key strings that a key record nests.
 */
namespace ControllerSubModule.ViKey
{
    public class ViKeyEncryption
    {
        public string Key1 { get; set; }
        public string Key2 { get; set; }
    }
}
