// Stand-in for XamBasePacket (not served here): raised by the API layer when the server cannot be reached.
using System;

namespace XamBasePacket.Exceptions
{
    public class NoInternetException : Exception
    {
        public NoInternetException()
            : base("No internet connection.")
        {
        }

        public NoInternetException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
