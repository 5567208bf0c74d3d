/*
 * Exception for a reached limit. LimitType names the type involved and stays null when the
 * message-only constructor is used.
 */
using System;

namespace ControllerApp.Exceptions
{
    public class LimitException : Exception
    {
        public Type LimitType { get; set; }

        public LimitException(string message) : base(message)
        {
        }

        public LimitException(string message, Type limitType) : base(message)
        {
            this.LimitType = limitType;
        }
    }
}
