/*
 * Validates one item by handing its property name, the proposed value and the current value to the
 * form's RaiseValidateProperty.
 */
using DevExpress.XamarinForms.Editors;

namespace DevExpress.XamarinForms.DataForm.Validation
{
    internal class UserEventPropertyValidator : DataFormPropertyValidator
    {
        protected override ErrorInfo Validate(DataFormView dataForm, DataFormItem formItem, object newValue)
        {
            // An item without a property accessor passes a null property name.
            return dataForm.RaiseValidateProperty(formItem.PropertyAccessor?.PropertyName, newValue, formItem.GetValue());
        }
    }
}
