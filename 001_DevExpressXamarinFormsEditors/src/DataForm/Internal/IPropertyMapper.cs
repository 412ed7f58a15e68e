/*
 * Contracts for mapping properties; the generic form pairs a bindable property with a setter that
 * applies its value to an editor.
 */
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm.Internal {
	interface IPropertyMapper {
		void MapProperties();
	}
	interface IPropertyMapper<TEditor> : IPropertyMapper {
		void RegisterMapping<TPropertyType>(BindableProperty itemProperty, Action<TEditor, TPropertyType> editorSetter);
	}
}
