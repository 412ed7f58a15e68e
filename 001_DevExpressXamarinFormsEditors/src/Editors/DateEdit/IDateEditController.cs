/*
 * Adds date icon click sending and a handler-presence flag to the editor controller.
 */
namespace DevExpress.XamarinForms.Editors {
	interface IDateEditController : IEditController {
		bool SendDateIconClicked();
		bool HasDateIconClickedHandler { get; }
	}
}
