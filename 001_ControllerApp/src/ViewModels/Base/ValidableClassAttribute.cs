/*
 * Both IsValid overloads report success for any value, null included, so this attribute never
 * produces a validation error.
 */
using System.ComponentModel.DataAnnotations;

namespace ControllerApp.ViewModels.Base
{
    public class ValidableClassAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return true;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            return ValidationResult.Success;
        }
    }
}
