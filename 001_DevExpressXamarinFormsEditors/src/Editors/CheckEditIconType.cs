/*
 * Lists the three states a check editor icon can show.
 */
namespace DevExpress.XamarinForms.Editors {
	enum CheckEditIconType {
		Checked,
		Unchecked,
		Indeterminate
	}
}
