/*
 * Adds calls sending up and down icon clicks, each returning a bool.
 */
namespace DevExpress.XamarinForms.Editors {
	interface INumericEditController : IEditController {
		bool SendUpIconClicked();
		bool SendDownIconClicked();
	}
}
