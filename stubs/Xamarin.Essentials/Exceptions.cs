// Stand-in for Xamarin.Essentials (not served here): the exceptions Essentials' features throw.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only a message constructor; Essentials also has parameterless and inner-exception ones.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
