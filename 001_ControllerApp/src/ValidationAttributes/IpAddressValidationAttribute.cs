/*
 * Two data-annotation checks that a value is a string holding an IPv4 address. IsValid hands the
 * string to the ValidateIPv4 extension, and the error text comes from a resource.
 */
namespace ControllerApp.ValidationAttributes
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using ControllerApp.Extensions;
    using ControllerApp.Resources;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class IpAddressValidationAttribute : ValidationAttribute
    {
        #region Fields

        private readonly string _defaultErrorMessage;
        #endregion

        #region Constructors

        /// <summary>
        /// With no errorMessage, the message is built lazily by the base accessor. It fills
        /// NotValidIp with the compiler-supplied caller member name. An explicit errorMessage
        /// replaces it.
        /// </summary>
        public IpAddressValidationAttribute(string errorMessage = null, [CallerMemberName] string paramName = "")
            : base(() => string.Format(ValidationResource.NotValidIp, paramName))
        {
            _defaultErrorMessage = ValidationResource.NotValidIp;
            if (errorMessage != null) ErrorMessage = errorMessage;
        }

        #endregion

        public override bool IsValid(object value)
        {
            // Null and non-string values fail here, so the attribute also rejects a missing value.
            return value is string ip && ip.ValidateIPv4();
        }
    }
}
