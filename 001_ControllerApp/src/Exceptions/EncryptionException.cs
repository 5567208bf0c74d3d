/*
 * Exception for encryption failures that holds only a message.
 */
namespace ControllerApp.Exceptions
{
    public class EncryptionException : System.Exception
    {
        public EncryptionException(string message) : base(message)
        {
        }
    }
}
