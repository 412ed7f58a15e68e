/*
 * Popup alignment enumerations, each starting with Default, plus placement on one of four sides.
 */
namespace DevExpress.XamarinForms.Popup {
	public enum PopupHorizontalAlignment {
		Default,
		Left,
		Center,
		Right,
		Stretch
	}
	public enum PopupVerticalAlignment {
		Default,
		Top,
		Center,
		Bottom
	}
	public enum Placement {
		Left,
		Top,
		Right,
		Bottom
	}
}
