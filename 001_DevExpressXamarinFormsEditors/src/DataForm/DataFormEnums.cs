/*
 * Enumerations for data form label placement, value commit timing, absolute or star item lengths,
 * and the internal list of editor kinds.
 */
using System;

namespace DevExpress.XamarinForms.DataForm {
	public enum DataFormLabelPosition {
		Left,
		Right,
		Top
	}
	public enum CommitMode {
		Manually,
		LostFocus,
		PropertyChanged
	}
	public enum DataFormItemLengthUnitType {
		Absolute,
		Star
	}
	enum EditorType {
		Text,
		MultilineText,
		Numeric,
		Mask,
		Percent,
		Currency,
		DateTime,
		Date,
		Time,
		Switch,
		Checkbox,
		Picker,
		AutoComplete,
		Password,
		Custom
	}
}
