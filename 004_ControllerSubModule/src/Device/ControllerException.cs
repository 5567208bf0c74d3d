using System;

namespace ControllerSubModule.Device
{
    public enum ControllerExceptionCodes
    {
        ConnectionTimeout = -1000,
        ConnectionCanceled = -1001,
    }

    /// <summary>
    /// A failed controller command. ErrorCode is the reply's status byte, a
    /// ControllerExceptionCodes value, or -1 when neither applies.
    /// </summary>
    public class ControllerException : Exception
    {
        public ControllerException(string message) : this(message, null, -1)
        {
        }

        public ControllerException(string message, int errorCode) : this(message, null, errorCode)
        {
        }

        public ControllerException(string message, Exception innerException) : this(message, innerException, -1)
        {
        }

        public ControllerException(string message, Exception innerException, int errorCode) : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
