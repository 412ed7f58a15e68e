/*
 * Adds time icon click sending and a flag for whether a handler exists.
 */
namespace DevExpress.XamarinForms.Editors {
	interface ITimeEditController : IEditController {
		bool SendTimeIconClicked();
		bool HasTimeIconClickedHandler { get; }
	}
}
