/*
 * Chain-of-responsibility base for form validation: each validator runs its own check and stops at
 * the first result with errors. Otherwise it passes the same values to the successor set by
 * SetSuccessor, and the last link returns a valid result.
 */
using System.Collections.Generic;
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.DataForm.Validation;
namespace DevExpress.XamarinForms.Editors.DataForm.Validation {
	abstract class DataFormValidator {
		DataFormValidator successor;
		protected abstract FormErrorInfo Validate(DataFormView dataForm, Dictionary<string, object> newValues);
		public virtual FormErrorInfo ProceedValidation(DataFormView dataForm, Dictionary<string, object> newValues) {
			FormErrorInfo info = Validate(dataForm, newValues);
			if(info.HasErrors) {
				return info;
			}
			return successor == null ? FormErrorInfo.Valid() : successor.ProceedValidation(dataForm, newValues);
		}
		public void SetSuccessor(DataFormValidator successor) {
			this.successor = successor;
		}
	}
}
