/*
 * Checks a proposed value for one data form item against the DataAnnotations validation attributes
 * attached to it, returning the first failure as an error. The check is skipped when the form opts
 * out of annotation validation or when the item has no attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace DevExpress.XamarinForms.DataForm.Validation {
    class DataAnnotationsPropertyValidator : DataFormPropertyValidator {
        protected override ErrorInfo Validate(DataFormView dataForm, DataFormItem formItem, object newValue) {
            if (dataForm.IgnoreDataAnnotationValidation) {
                return ErrorInfo.Valid();
            }
            if (formItem.CustomAttributes == null) {
                return ErrorInfo.Valid();
            }
            // The context names the item's field on the data object, so GetValidationResult can
            // refer to that member when it formats its message.
            var context = new ValidationContext(dataForm.DataObject) { MemberName = formItem.FieldName };
            foreach (var attribute in formItem.CustomAttributes) {
                ValidationAttribute validationAttribute = attribute as ValidationAttribute;
                if (validationAttribute != null) {
                    // An attribute that throws while checking is ignored, and the next attribute
                    // is tried.
                    try {
                        if (!validationAttribute.IsValid(newValue)) {
                            string errorMessage = GetErrorMessage(newValue, context, validationAttribute);
                            return ErrorInfo.Error(errorMessage);
                        }
                    } catch {
                    }
                }
            }
            return ErrorInfo.Valid();
        }
        string GetErrorMessage(object newValue, ValidationContext validationContext, ValidationAttribute attribute) {
            try {
                // Falls back to the attribute's own ErrorMessage when GetValidationResult throws
                // or returns null; ValidationResult.Success is itself null.
                var result = attribute.GetValidationResult(newValue, validationContext);
                if (result != null) {
                    return result.ErrorMessage;
                }
            } catch {
            }
            return attribute.ErrorMessage;
        }
    }
}
