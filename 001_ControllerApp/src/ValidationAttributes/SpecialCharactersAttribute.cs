/*
 * Rejects string values that contain any character from a fixed set of sixteen punctuation and
 * symbol characters. The error message is fixed when the attribute is constructed.
 */
namespace ControllerApp.ValidationAttributes
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.CompilerServices;
    using ControllerApp.Extensions;
    using ControllerApp.Resources;
    using ControllerApp.ViewModels.Base;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
    public class SpecialCharactersAttribute : ValidationAttribute
    {
        #region Fields

        private readonly string _defaultErrorMessage;
        private readonly char[] _specialChars;
        #endregion

        #region Constructors

        public SpecialCharactersAttribute(string errorMessage = null, [CallerMemberName] string paramName = "")
        {
            _defaultErrorMessage =ValidationResource.SpecialCharactersInvalid;
            _specialChars = new char[] { '#', '/', '|', '$', '!', '@', '%', '^', '&', '*', '(', ')', '_', '+', '-', '\\' };
            // An explicit errorMessage is used as is. Otherwise SpecialCharactersInvalid is
            // formatted once here with the caller member name.
            ErrorMessage = errorMessage ?? string.Format(_defaultErrorMessage, paramName);
        }

        #endregion

        public override bool IsValid(object value)
        {
            // Null or non-string values fail. An empty string passes, because IndexOfAny returns
            // -1. For "ab-c", '-' is found at index 2, so the value is invalid.
            return value is string text && text.IndexOfAny(_specialChars) == -1;
        }
    }
}
