/*
 * Exception for connectivity service failures, with an optional inner exception that keeps the
 * underlying cause.
 */
using System;

namespace ControllerApp.Exceptions
{
    public class ConnectivityServiceException : Exception
    {
        public ConnectivityServiceException(string msg) : base(msg)
        {
        }

        public ConnectivityServiceException(string msg, Exception inner) : base(msg, inner)
        {
        }
    }
}
