/*
 * General service-layer exception with a message and, optionally, the inner exception that caused
 * it.
 */
using System;

namespace ControllerApp.Exceptions
{
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }

        public ServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
