/*
 * Copies values from a DataFormItem's bindable properties onto an editor through setters
 * registered for each property. Create returns a mapper tied to one item and one editor. Callers
 * register a mapping per property and then call MapProperties, which runs the mappings in
 * registration order and applies only those the item has set. Empty is a single shared mapper
 * whose MapProperties does nothing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm.Internal
{
    static class PropertyMapper
    {
        public static IPropertyMapper<TEditor> Create<TDataFormItem, TEditor>(TDataFormItem item, TEditor editor) where TDataFormItem : DataFormItem {
            return new DataFormPropertyMapper<TDataFormItem, TEditor>(item, editor);
        }
        public static IPropertyMapper Empty { get; } = new EmptyPropertyMapper();
        class EmptyPropertyMapper : IPropertyMapper {
            #region IPropertyMapper
            public void MapProperties() {
            }
            #endregion
        }
        class DataFormPropertyMapper<TDataFormItem, TEditor> : IPropertyMapper<TEditor>, IPropertyMapper where TDataFormItem : DataFormItem {
            readonly IList<IMapping> mappings;
            public DataFormPropertyMapper(TDataFormItem item, TEditor editor) {
                Item = item;
                Editor = editor;
                mappings = new List<IMapping>();
            }

            TDataFormItem Item { get; }
            TEditor Editor { get; }
            #region IPropertyMapper
            public void RegisterMapping<TPropertyType>(BindableProperty itemProperty, Action<TEditor, TPropertyType> editorSetter) {
                // The types must match exactly, so the cast in ApplyIfNeeded cannot fail later. A
                // setter taking int for a double property throws here, and so does one taking
                // object.
                if(itemProperty.ReturnType != typeof(TPropertyType)) {
                    throw new InvalidOperationException(string.Format("Setter's argument type {0} isn't same as BindableProperty's type {1}.", typeof(TPropertyType), itemProperty.ReturnType));
                }
                mappings.Add(new PropertyMapping<TDataFormItem, TEditor, TPropertyType>(Item, Editor, itemProperty, editorSetter));
            }
            /// <summary>
            /// Can be called repeatedly, and each call pushes the current item values again.
            /// </summary>
            public void MapProperties() {
                foreach(IMapping mapping in mappings) {
                    mapping.ApplyIfNeeded();
                }
            }
            #endregion
        }
        class PropertyMapping<TDataFormItem, TEditor, TPropertyType> : IMapping where TDataFormItem : DataFormItem {
            public PropertyMapping(TDataFormItem item, TEditor editor, BindableProperty itemProperty, Action<TEditor, TPropertyType> editorSetter) {
                Item = item;
                Editor = editor;
                ItemProperty = itemProperty;
                EditorSetter = editorSetter;
            }
            TDataFormItem Item { get; }
            TEditor Editor { get; }
            BindableProperty ItemProperty { get; }
            Action<TEditor, TPropertyType> EditorSetter { get; }
            #region IMapping
            /// <summary>
            /// Properties the item never set are skipped, so the editor keeps its own value instead
            /// of receiving the item's default.
            /// </summary>
            public void ApplyIfNeeded() {
                if(Item.IsSet(ItemProperty))
                    EditorSetter((TEditor)Editor, (TPropertyType)Item.GetValue(ItemProperty));
            }
            #endregion
        }
        interface IMapping {
            void ApplyIfNeeded();
        }
    }
}
