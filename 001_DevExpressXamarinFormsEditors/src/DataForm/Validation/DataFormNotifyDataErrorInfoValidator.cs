/*
 * Collects the errors that an INotifyDataErrorInfo source object reports for the item's property
 * and returns them as one error message. A source that lacks the interface, or reports no usable
 * errors, validates as valid.
 */
using System.Collections;
using System.ComponentModel;
using System.Text;

namespace DevExpress.XamarinForms.DataForm.Validation {
    class DataFormNotifyDataErrorInfoValidator : DataFormPropertyValidator {
        protected override ErrorInfo Validate(DataFormView dataForm, DataFormItem formItem, object newValue) {
            INotifyDataErrorInfo dataErrorInfo = formItem.SourceObject as INotifyDataErrorInfo;
            if (dataErrorInfo == null) {
                return ErrorInfo.Valid();
            }
            IEnumerable errors = dataErrorInfo.GetErrors(formItem.PropertyAccessor?.PropertyName);
            if (errors != null) {
                StringBuilder messages = new StringBuilder();
                bool first = true;
                // Null entries are skipped, and the rest are joined by their ToString text with
                // newlines; for example, errors "A", null and "B" give A and B on separate lines.
                foreach (var error in errors) {
                    if (error == null)
                        continue;
                    if (!first) messages.Append(System.Environment.NewLine);
                    messages.Append(error.ToString());
                    first = false;
                }
                string result = messages.ToString();
                // If every entry was null or the joined text is empty, the item counts as valid.
                if (!string.IsNullOrEmpty(result)) {
                    return ErrorInfo.Error(result);
                }
            }
            return ErrorInfo.Valid();
        }
    }
}
