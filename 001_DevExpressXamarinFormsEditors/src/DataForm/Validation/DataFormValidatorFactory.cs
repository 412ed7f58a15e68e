/*
 * Supplies the form-level validator, which is always a UserEventFormValidator.
 */
using DevExpress.XamarinForms.Editors.DataForm.Validation;

namespace DevExpress.XamarinForms.DataForm.Validation
{
    internal static class DataFormValidatorFactory
    {
        public static DataFormValidator CreateValidators()
        {
            return new UserEventFormValidator();
        }
    }
}
