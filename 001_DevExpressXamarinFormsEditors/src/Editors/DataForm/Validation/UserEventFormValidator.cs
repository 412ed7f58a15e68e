/*
 * Validator link that hands the check to the data form's RaiseValidateForm with the proposed new
 * values and returns that error info unchanged.
 */
using System.Collections.Generic;
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.DataForm.Validation;
namespace DevExpress.XamarinForms.Editors.DataForm.Validation {
	class UserEventFormValidator : DataFormValidator {
		protected override FormErrorInfo Validate(DataFormView dataForm, Dictionary<string, object> newValues) {
			return dataForm.RaiseValidateForm(newValues);
		}
	}
}
