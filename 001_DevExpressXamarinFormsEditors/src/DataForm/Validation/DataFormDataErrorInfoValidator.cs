/*
 * Reports an error for a data form item when its source object implements IDataErrorInfo and
 * returns a non-empty message for the item's property name.
 */
using System.ComponentModel;

namespace DevExpress.XamarinForms.DataForm.Validation {
    class DataFormDataErrorInfoValidator : DataFormPropertyValidator {
        protected override ErrorInfo Validate(DataFormView dataForm, DataFormItem formItem, object newValue) {
            IDataErrorInfo dataErrorInfo = formItem.SourceObject as IDataErrorInfo;
            if (dataErrorInfo == null) {
                return ErrorInfo.Valid();
            }
            // Without a property accessor, the indexer receives a null name.
            string msg = dataErrorInfo[formItem.PropertyAccessor?.PropertyName];
            if (!string.IsNullOrEmpty(msg)) {
                return ErrorInfo.Error(msg);
            }
            return ErrorInfo.Valid();
        }
    }
}
