/*
 * Holds one code. It has no JsonProperty, so JSON binds to "Code" by name.
 */
namespace ControllerSubModule.Models {
    public class SendCodeModel {
        public string Code { get; set; }
    }
}
