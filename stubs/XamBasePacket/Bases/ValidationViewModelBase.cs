// Stand-in for XamBasePacket (not served here): view model that validates its own DataAnnotations-attributed properties.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace XamBasePacket.Bases
{
    public class ValidationViewModelBase : ViewModelBase
    {
        private readonly List<ValidationResult> _validationErrors = new List<ValidationResult>();

        /// <summary>Errors found by the last IsModelValid call.</summary>
        protected IReadOnlyList<ValidationResult> ValidationErrors => _validationErrors;

        public bool IsModelValid()
        {
            return IsModelValid(true);
        }

        /// <summary>
        /// Runs the DataAnnotations attributes of this view model's properties (and class-level ones);
        /// on failure ErrorText gets the first message and, when asked, DisplayValidationErrors is called.
        /// </summary>
        public bool IsModelValid(bool displayErrors)
        {
            _validationErrors.Clear();
            var isValid = Validator.TryValidateObject(this, new ValidationContext(this), _validationErrors, validateAllProperties: true);
            if (isValid)
                return true;

            ErrorText = _validationErrors.First().ErrorMessage;
            if (displayErrors)
                DisplayValidationErrors();
            return false;
        }

        public void ClearErrors()
        {
            _validationErrors.Clear();
            ErrorText = null;
        }

        /// <summary>Base: ErrorText holds every validation message, one a line.</summary>
        protected virtual void DisplayValidationErrors()
        {
            if (_validationErrors.Count > 0)
                ErrorText = string.Join("\n", _validationErrors.Select(e => e.ErrorMessage));
        }

        /// <summary>Base: ErrorText holds the first validation message (left as set when there is none).</summary>
        protected virtual void DisplayFirstValidationError()
        {
            if (_validationErrors.Count > 0)
                ErrorText = _validationErrors[0].ErrorMessage;
        }
    }
}
