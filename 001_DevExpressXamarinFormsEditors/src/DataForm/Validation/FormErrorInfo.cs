/*
 * Holds a whole form's validation result: a flag plus a map of string keys to error messages,
 * created only through Valid or WithErrors.
 */
using System.Collections.Generic;

namespace DevExpress.XamarinForms.DataForm.Validation
{
    internal class FormErrorInfo
    {
        FormErrorInfo(bool hasErrors, Dictionary<string, string> errors = null)
        {
            HasErrors = hasErrors;
            // A missing map becomes an empty one, so Errors is never null.
            Errors = errors ?? new Dictionary<string, string>();
        }

        public bool HasErrors { get; }

        public Dictionary<string, string> Errors { get; }

        public static FormErrorInfo Valid()
        {
            return new FormErrorInfo(false);
        }

        /// <summary>
        /// HasErrors is true even when the given map is empty or null.
        /// </summary>
        public static FormErrorInfo WithErrors(Dictionary<string, string> errors)
        {
            return new FormErrorInfo(true, errors);
        }
    }
}
