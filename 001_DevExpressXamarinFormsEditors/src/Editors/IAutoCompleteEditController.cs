/*
 * Adds calls reporting text changes with their reason, a chosen suggestion, and a submitted query.
 */
using DevExpress.XamarinForms.Editors.Internal;

namespace DevExpress.XamarinForms.Editors {
	interface IAutoCompleteEditController : IItemsController {
		void SendTextChanged(AutoCompleteEditTextChangeReason reason);
		void SendSuggestionChosen();
		void SendQuerySubmitted();
	}
}
