/*
 * Checks a value against a list of allowed state names, compared case-insensitively. Null always
 * counts as valid, and any other value is checked by its ToString text.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class ApprovalStatusAttribute : ValidationAttribute
    {
        private const string DefaultErrorMessage = "Unsupported state: {0}";

        protected readonly string[] States = {"sent", "approved", "rejected", "received"};

        public ApprovalStatusAttribute() : base(DefaultErrorMessage)
        {
        }

        /// <summary>
        /// Replaces the default list entirely, so subclasses pass their own complete set of names.
        /// </summary>
        public ApprovalStatusAttribute(params string[] states) : base(DefaultErrorMessage)
        {
            States = states;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return ValidationResult.Success;
            }

            // This is an ordinal ignore-case match: under the default list "Approved" passes and
            // "pending" fails.
            if (States.Contains(value.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(string.Format(DefaultErrorMessage, value));
        }
    }
}
