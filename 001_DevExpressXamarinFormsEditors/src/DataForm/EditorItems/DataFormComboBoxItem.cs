/*
 * Edits a data-form field with a ComboBoxEdit. The item list comes from ItemsSource, else from the
 * parent DataFormView's PickerSourceProvider for FieldName, else from the values of an enum
 * property type, else it is an empty list. The editor value passes through
 * DataFormPickerValueProcessor, together with this item, on both the get and the set path, and the
 * item offers index lookups into the same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormComboBoxItem : DataFormItem {
        static readonly BindableRegistrar<DataFormComboBoxItem> registrar = BindableRegistrar.New<DataFormComboBoxItem>();
        public static readonly BindableProperty ItemsSourceProperty = registrar.Create(it => it.ItemsSource).AsProperty();
        public static readonly BindableProperty DisplayMemberProperty = registrar.Create(it => it.DisplayMember).AsProperty();

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public string DisplayMember { get { return (string)GetValue(DisplayMemberProperty); } set { SetValue(DisplayMemberProperty, value); } }

        internal override EditorType EditorType => EditorType.Picker;
        internal override Type GetDefaultPropertyType() => null;
        private protected override VisualElement CreateEditor() => new ComboBoxEdit();
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            var mapper = PropertyMapper.Create<DataFormComboBoxItem, ComboBoxEdit>(this, (ComboBoxEdit)editor);
            // Only DisplayMember is mapped; ItemsSource reaches the editor through
            // CustomizeEditor.
            mapper.RegisterMapping<string>(DisplayMemberProperty, (e, v) => e.DisplayMember = v);
            return mapper;
        }
        internal override void CustomizeEditor(VisualElement editor) {
            ((ComboBoxEdit)editor).ItemsSource = GetSource();
        }

        IList GetSource() {
            // ItemsSource wins even when the provider could give a source; the enum fallback is
            // used only when both are null.
            IEnumerable source = ItemsSource ?? (Parent as DataFormView)?.PickerSourceProvider?.GetSource(FieldName);
            Type type = GetActualPropertyType();
            if(source == null && type != null && type.IsEnum)
                source = Enum.GetValues(type);
            // Builds a new list on every call, so each index lookup below sees the current
            // sources.
            return source?.Cast<object>().ToList() ?? new List<object>();
        }
        internal object GetValueByIndex(int index) {
            IList source = GetSource();
            // An index at or past the end gives null instead of throwing.
            return index < source.Count ? source[index] : null;
        }
        internal int GetIndexByValue(object value) {
            // Gives -1 for a value not in the list; items are compared with Equals.
            return GetSource().IndexOf(value);
        }
        internal override object GetEditorValue() {
            return DataFormPickerValueProcessor.GetValueByIndex(base.GetEditorValue(), this);
        }
        internal override void SetEditorValue(object value) {
            base.SetEditorValue(DataFormPickerValueProcessor.GetIndexByValue(value, this));
        }
    }
}
