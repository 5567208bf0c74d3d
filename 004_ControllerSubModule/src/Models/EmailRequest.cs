/*
 * JSON body holding a single email address. It also converts to and from a plain string.
 */
using Newtonsoft.Json;

namespace ControllerSubModule.Models {
    public class EmailRequest {
        [JsonProperty( "email" )]
        public string Email { get; set; }

        /// <summary>
        /// Reads model.Email, so converting a null EmailRequest throws NullReferenceException.
        /// </summary>
        public static implicit operator string(EmailRequest model) {
            return model.Email;
        }

        public static explicit operator EmailRequest(string email) {
            return new EmailRequest() { Email = email };
        }
    }
}
