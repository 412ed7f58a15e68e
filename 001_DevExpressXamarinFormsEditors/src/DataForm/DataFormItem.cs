/*
 * Describes one field of a data form. It holds bindable label and layout settings, a link to a
 * property of SourceObject through PropertyAccessor, and an editor that is built on demand.
 * EnsureEditor builds the editor once, gives it a parent, copies BoxMode and IsReadOnly to it,
 * lets subclasses customize it, maps its properties and applies the display format. Values travel
 * two ways. GetValue and SetValue read and write the source property. GetEditorValue and
 * SetEditorValue read and write the one bindable property of the editor that holds the value,
 * picked by editor type. ConvertValue adapts values on both paths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public abstract class DataFormItem : Element {
        static readonly BindableRegistrar<DataFormItem> registrar = BindableRegistrar.New<DataFormItem>();
        public static readonly BindableProperty FieldNameProperty = registrar.Create(it => it.FieldName).AsProperty();
        public static readonly BindableProperty GroupNameProperty = registrar.Create(it => it.GroupName).AsProperty();
        public static readonly BindableProperty LabelTextProperty = registrar.Create(it => it.LabelText).AsProperty();
        public static readonly BindableProperty LabelIconProperty = registrar.Create(it => it.LabelIcon).AsProperty();
        public static readonly BindableProperty HelpTextProperty = registrar.Create(it => it.HelpText).AsProperty();
        public static readonly BindableProperty DisplayFormatProperty = registrar.Create(it => it.DisplayFormat).AsProperty();
        public static readonly BindableProperty IsReadOnlyProperty = registrar.Create(it => it.IsReadOnly).AsProperty();
        /// <summary>
        /// Items and their labels start visible; they are hidden only when these are set to false.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty = registrar.Create(it => it.IsVisible).WithDefaultValue(true).AsProperty();
        public static readonly BindableProperty IsLabelVisibleProperty = registrar.Create(it => it.IsLabelVisible).WithDefaultValue(true).AsProperty();
        public static readonly BindableProperty LabelPositionProperty = registrar.Create(it => it.LabelPosition).AsProperty();
        public static readonly BindableProperty LabelHorizontalAlignmentProperty = registrar.Create(it => it.LabelHorizontalAlignment).AsProperty();
        public static readonly BindableProperty LabelIndentProperty = registrar.Create(it => it.LabelIndent).AsProperty();
        public static readonly BindableProperty LabelWidthProperty = registrar.Create(it => it.LabelWidth).AsProperty();
        public static readonly BindableProperty LabelMinWidthProperty = registrar.Create(it => it.LabelMinWidth).AsProperty();
        /// <summary>
        /// The maximum widths default to positive infinity, so a label or editor has no upper width
        /// limit unless one is set.
        /// </summary>
        public static readonly BindableProperty LabelMaxWidthProperty = registrar.Create(it => it.LabelMaxWidth).WithDefaultValue(double.PositiveInfinity).AsProperty();
        public static readonly BindableProperty EditorWidthProperty = registrar.Create(it => it.EditorWidth).AsProperty();
        public static readonly BindableProperty EditorMinWidthProperty = registrar.Create(it => it.EditorMinWidth).AsProperty();
        public static readonly BindableProperty EditorMaxWidthProperty = registrar.Create(it => it.EditorMaxWidth).WithDefaultValue(double.PositiveInfinity).AsProperty();
        public static readonly BindableProperty ReserveBottomTextLineProperty = registrar.Create(it => it.ReserveBottomTextLine).AsProperty();
        public static readonly BindableProperty BoxModeProperty = registrar.Create(it => it.BoxMode).AsProperty();
        public static readonly BindableProperty RowOrderProperty = registrar.Create(it => it.RowOrder).WithDefaultValue(-1).AsProperty();
        public static readonly BindableProperty ItemOrderInRowProperty = registrar.Create(it => it.ItemOrderInRow).AsProperty();
        /// <summary>
        /// An item covers one row unless RowSpan is set.
        /// </summary>
        public static readonly BindableProperty RowSpanProperty = registrar.Create(it => it.RowSpan).WithDefaultValue(1).AsProperty();

        /// <summary>
        /// The flag, not a null editor, records that creation was tried. A CreateEditor that
        /// returns null is therefore not called again.
        /// </summary>
        VisualElement editor;
        bool isEditorCreated;

        protected DataFormItem() { }
        /// <summary>
        /// AutomationId is copied only when the attribute set it explicitly, so an unset attribute
        /// leaves the element's own value alone.
        /// </summary>
        internal DataFormItem(EditorDataTypeAttribute editorAttribute) {
            if(editorAttribute.IsSet(nameof(AutomationId)))
                AutomationId = editorAttribute.AutomationId;
        }

        public string FieldName { get { return (string)GetValue(FieldNameProperty); } set { SetValue(FieldNameProperty, value); } }
        public string GroupName { get { return (string)GetValue(GroupNameProperty); } set { SetValue(GroupNameProperty, value); } }
        public string LabelText { get { return (string)GetValue(LabelTextProperty); } set { SetValue(LabelTextProperty, value); } }
        public ImageSource LabelIcon { get { return (ImageSource)GetValue(LabelIconProperty); } set { SetValue(LabelIconProperty, value); } }
        public string HelpText { get { return (string)GetValue(HelpTextProperty); } set { SetValue(HelpTextProperty, value); } }
        public string DisplayFormat { get { return (string)GetValue(DisplayFormatProperty); } set { SetValue(DisplayFormatProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsLabelVisible { get { return (bool)GetValue(IsLabelVisibleProperty); } set { SetValue(IsLabelVisibleProperty, value); } }
        public DataFormLabelPosition LabelPosition { get { return (DataFormLabelPosition)GetValue(LabelPositionProperty); } set { SetValue(LabelPositionProperty, value); } }
        public LayoutAlignment LabelHorizontalAlignment { get { return (LayoutAlignment)GetValue(LabelHorizontalAlignmentProperty); } set { SetValue(LabelHorizontalAlignmentProperty, value); } }
        public double LabelIndent { get { return (double)GetValue(LabelIndentProperty); } set { SetValue(LabelIndentProperty, value); } }
        public GridLength LabelWidth { get { return (GridLength)GetValue(LabelWidthProperty); } set { SetValue(LabelWidthProperty, value); } }
        public double LabelMinWidth { get { return (double)GetValue(LabelMinWidthProperty); } set { SetValue(LabelMinWidthProperty, value); } }
        public double LabelMaxWidth { get { return (double)GetValue(LabelMaxWidthProperty); } set { SetValue(LabelMaxWidthProperty, value); } }
        public DataFormItemLength EditorWidth { get { return (DataFormItemLength)GetValue(EditorWidthProperty); } set { SetValue(EditorWidthProperty, value); } }
        public double EditorMinWidth { get { return (double)GetValue(EditorMinWidthProperty); } set { SetValue(EditorMinWidthProperty, value); } }
        public double EditorMaxWidth { get { return (double)GetValue(EditorMaxWidthProperty); } set { SetValue(EditorMaxWidthProperty, value); } }
        public bool ReserveBottomTextLine { get { return (bool)GetValue(ReserveBottomTextLineProperty); } set { SetValue(ReserveBottomTextLineProperty, value); } }
        public BoxMode BoxMode { get { return (BoxMode)GetValue(BoxModeProperty); } set { SetValue(BoxModeProperty, value); } }
        public int RowOrder { get { return (int)GetValue(RowOrderProperty); } set { SetValue(RowOrderProperty, value); } }
        public int ItemOrderInRow { get { return (int)GetValue(ItemOrderInRowProperty); } set { SetValue(ItemOrderInRowProperty, value); } }
        public int RowSpan { get { return (int)GetValue(RowSpanProperty); } set { SetValue(RowSpanProperty, value); } }

        internal bool IsAutoGenerated { get; set; }
        internal object SourceObject { get; set; }
        internal PropertyAccessor PropertyAccessor { get; set; }
        internal IEnumerable<Attribute> CustomAttributes { get; set; }
        internal abstract EditorType EditorType { get; }
        internal virtual VisualElement InnerEditor => editor;
        protected virtual string DefaultDisplayFormat => null;

        /// <summary>
        /// Gives null when the item has no PropertyAccessor.
        /// </summary>
        public object GetValue() {
            return PropertyAccessor?.GetValue(SourceObject);
        }
        /// <summary>
        /// Writes nothing without an accessor. The target type is the accessor's PropertyType, or
        /// the runtime type of the current value when that is null. When both are null,
        /// ConvertValue passes the value through unchanged.
        /// </summary>
        public virtual void SetValue(object newValue) {
            if(PropertyAccessor != null)
                PropertyAccessor.SetValue(SourceObject, ConvertValue(newValue, PropertyAccessor.PropertyType ?? GetValue()?.GetType()));
        }
        /// <summary>
        /// With no format or a null value, the result is ToString or null. A format containing "{0"
        /// is a composite format: 1234.5 with "{0:N2}" gives "1,234.50" under an en-US culture. Any
        /// other format is a format string for IFormattable values: "N2" gives the same text. A
        /// value that is not IFormattable falls back to ToString and ignores the format.
        /// </summary>
        public virtual string GetDisplayText(object newValue) {
            string format = DisplayFormat ?? DefaultDisplayFormat;
            if(string.IsNullOrEmpty(format) || newValue == null)
                return newValue?.ToString();
            return format.Contains("{0") ? string.Format(format, newValue) : (newValue as IFormattable)?.ToString(format, null) ?? newValue.ToString();
        }
        /// <summary>
        /// A null or empty GroupName places the item in the default group.
        /// </summary>
        internal string GetGroupName() {
            return string.IsNullOrEmpty(GroupName) ? DataFormGroup.DefaultGroupName : GroupName;
        }
        /// <summary>
        /// The type is taken from the accessor, then from the current value's runtime type, then
        /// from the subclass default, and is then passed through
        /// EditorTypeResolver.GetPropertyType.
        /// </summary>
        internal Type GetActualPropertyType() {
            return EditorTypeResolver.GetPropertyType(PropertyAccessor?.PropertyType ?? GetValue()?.GetType() ?? GetDefaultPropertyType());
        }
        /// <summary>
        /// Object.Equals compares boxed numbers and strings by value.
        /// </summary>
        internal virtual bool IsValuesEquals(object value1, object value2) {
            return Equals(value1, value2);
        }
        internal abstract Type GetDefaultPropertyType();
        internal virtual LayoutAlignment GetEditorAlignment() {
            return LayoutAlignment.Fill;
        }

        /// <summary>
        /// Returning null is allowed: EnsureEditor then stops and the item has no editor.
        /// </summary>
        private protected abstract VisualElement CreateEditor();
        internal virtual void CustomizeEditor(VisualElement editor) { }
        internal abstract IPropertyMapper RegisterMapper(VisualElement editor);
        protected virtual void ApplyDisplayFormat(VisualElement editor, string displayFormat) { }
        /// <summary>
        /// Copies the current source value into the editor; ManagedDataForm calls this through
        /// ResetValue when it loads an editor.
        /// </summary>
        private protected virtual void ResetEditor() {
            SetEditorValue(GetValue());
        }

        /// <summary>
        /// Returns true only on the first call, even when no editor was produced. ManagedDataForm
        /// relies on a false result to avoid attaching its event handlers a second time.
        /// </summary>
        internal bool EnsureEditor() {
            if(isEditorCreated)
                return false;
            isEditorCreated = true;
            editor = CreateEditor();
            if(editor == null)
                return true;
            // An editor that already has a parent keeps it.
            if(editor.Parent == null)
                editor.Parent = this;
            // BoxMode is pushed only when set explicitly on the item, so the editor otherwise
            // keeps its own default.
            if(editor is EditBase editBase && IsSet(BoxModeProperty))
                editBase.BoxMode = BoxMode;
            // Only text and numeric editors get IsReadOnly here, and only once, at creation.
            if(editor is TextEditBase textEdit)
                textEdit.IsReadOnly = IsReadOnly;
            else if(editor is NumericEdit numericEdit)
                numericEdit.IsReadOnly = IsReadOnly;
            // Subclass customization runs before the mapper maps properties, and the display
            // format is applied last.
            CustomizeEditor(editor);
            RegisterMapper(editor).MapProperties();
            string format = DisplayFormat ?? DefaultDisplayFormat;
            if(!string.IsNullOrEmpty(format))
                ApplyDisplayFormat(editor, format);
            return true;
        }
        internal void ResetValue() {
            ResetEditor();
        }
        /// <summary>
        /// A custom item holds the editor value itself; every other item keeps it on its inner
        /// editor.
        /// </summary>
        internal BindableObject EditorValueOwner => this is DataFormCustomItem ? this : InnerEditor;
        internal BindableProperty GetEditorValueProperty() {
            // Patterns are tested top to bottom and the first matching editor type picks the
            // property. An editor of no listed type, or no editor, gives null.
            switch(EditorValueOwner) {
                case DataFormCustomItem _: return DataFormCustomItem.EditorValueProperty;
                case NumericEdit _: return NumericEdit.ValueProperty;
                case DateEdit _: return DateEdit.DateProperty;
                // A TimeEdit bound to a TimeSpan property uses TimeSpanProperty; any other type
                // uses TimeProperty.
                case TimeEdit _: return GetActualPropertyType() == typeof(TimeSpan) ? TimeEdit.TimeSpanProperty : TimeEdit.TimeProperty;
                // For a combo box the value is the selected index, not the selected item.
                case ComboBoxEdit _: return ComboBoxEdit.SelectedIndexProperty;
                case TextEditBase _: return TextEditBase.TextProperty;
                case Switch _: return Switch.IsToggledProperty;
                case CheckEdit _: return CheckEdit.IsCheckedProperty;
                default: return null;
            }
        }
        /// <summary>
        /// Null when no value property applies.
        /// </summary>
        internal virtual object GetEditorValue() {
            BindableProperty property = GetEditorValueProperty();
            return property == null ? null : EditorValueOwner.GetValue(property);
        }
        /// <summary>
        /// Does nothing when no value property applies; the value is converted to that property's
        /// ReturnType first.
        /// </summary>
        internal virtual void SetEditorValue(object value) {
            BindableProperty property = GetEditorValueProperty();
            if(property != null)
                EditorValueOwner.SetValue(property, ConvertValue(value, property.ReturnType));
        }
        /// <summary>
        /// A null type, or a value already of the type, is returned as is. For example, 5 to int
        /// stays 5, and "" to string stays "" because a string is an instance of string.
        /// </summary>
        internal static object ConvertValue(object value, Type type) {
            if(type == null || type.IsInstanceOfType(value))
                return value;
            // Null or empty text becomes the default of a non-nullable value type, and null
            // otherwise. For example, null to int gives 0, and "" to int? gives null.
            if(value == null || (value as string) == string.Empty)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            // Other values go through Convert.ChangeType with the current culture. For example,
            // "42" to int gives 42, and text that does not parse throws.
            return Convert.ChangeType(value, EditorTypeResolver.GetPropertyType(type), CultureInfo.CurrentCulture);
        }
    }
}
