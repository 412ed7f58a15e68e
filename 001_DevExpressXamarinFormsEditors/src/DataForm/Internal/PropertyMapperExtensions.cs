/*
 * Lets an item register a setter that takes the value as object. Reflection closes Typed over the
 * editor type and the property's ReturnType to wrap the setter as Action<TEditor, T>. It then
 * calls the mapper's generic RegisterMapping with that wrapper, so the mapping stays typed.
 */
using System;
using System.Reflection;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm.Internal {
    // Lets an item register a mapping whose setter takes the property's value untyped; the mapping itself stays typed.
    static class PropertyMapperExtensions {
        public static void RegisterMapping<TEditor>(this IPropertyMapper<TEditor> mapper, BindableProperty itemProperty, Action<TEditor, dynamic> editorSetter) {
            object typedSetter = typeof(PropertyMapperExtensions).GetMethod(nameof(Typed), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(typeof(TEditor), itemProperty.ReturnType).Invoke(null, new object[] { editorSetter });
            typeof(IPropertyMapper<TEditor>).GetMethod(nameof(IPropertyMapper<TEditor>.RegisterMapping))
                .MakeGenericMethod(itemProperty.ReturnType).Invoke(mapper, new object[] { itemProperty, typedSetter });
        }
        static Action<TEditor, T> Typed<TEditor, T>(Action<TEditor, object> setter) {
            // The typed value is passed to the untyped setter as object.
            return (editor, value) => setter(editor, value);
        }
    }
}
