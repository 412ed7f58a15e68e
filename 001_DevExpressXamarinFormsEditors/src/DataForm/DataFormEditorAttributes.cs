/*
 * Attributes that choose and configure the editor a data form generates for a property. Each
 * concrete attribute passes its EditorType to the EditorDataTypeAttribute base and overrides
 * CreateItem to build the matching DataForm item, handing itself over so the item can read the
 * settings. Every setting is stored in one dictionary in DataFormEditorAttributeBase, keyed by
 * property name through CallerMemberName, so each property is a one-line Get/Set pair and the base
 * is told which names were set. String settings for keyboards, dates and colours are converted by
 * AttributeValueParser whenever the internal *Value properties are read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.DataForm.Metadata;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    public abstract class DataFormEditorAttributeBase : EditorDataTypeAttribute {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        /// <summary>
        /// Internal constructors restrict the set of editor kinds to this assembly.
        /// </summary>
        internal DataFormEditorAttributeBase(EditorType editorType) : base(editorType) { }
        /// <summary>
        /// A setting that was never assigned reads as default(T), such as 0 for MaxCharacterCount
        /// or false for AllowLooping. Only the dictionary records whether the setting was actually
        /// assigned.
        /// </summary>
        protected T Get<T>([CallerMemberName] string propertyName = null) {
            return values.TryGetValue(propertyName, out object value) ? (T)value : default(T);
        }
        /// <summary>
        /// The last assignment wins, and OnPropertySet receives the property's name, such as
        /// "Prefix", after the value is stored.
        /// </summary>
        protected void Set(object value, [CallerMemberName] string propertyName = null) {
            values[propertyName] = value;
            OnPropertySet(propertyName);
        }
    }
    /// <summary>
    /// Inherited by the text, masked, numeric, password, multiline, date and time attributes, but
    /// not by the switch attribute.
    /// </summary>
    public abstract class DataFormTextEditorAttributeBase : DataFormEditorAttributeBase {
        internal DataFormTextEditorAttributeBase(EditorType editorType) : base(editorType) { }
        public string InplaceLabelText { get => Get<string>(); set => Set(value); }
        public bool IsInplaceLabelFloating { get => Get<bool>(); set => Set(value); }
        public string Placeholder { get => Get<string>(); set => Set(value); }
        public string Keyboard { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// Parsed from the Keyboard string on every read, because a Keyboard object cannot be an
        /// attribute argument.
        /// </summary>
        internal Keyboard KeyboardValue => AttributeValueParser.ToKeyboard(Keyboard);
    }
    /// <summary>
    /// Prefix and Suffix are offered only by the text, masked and numeric attributes, which derive
    /// from this class.
    /// </summary>
    public abstract class DataFormTextEditorWithAffixAttributeBase : DataFormTextEditorAttributeBase {
        internal DataFormTextEditorWithAffixAttributeBase(EditorType editorType) : base(editorType) { }
        public string Prefix { get => Get<string>(); set => Set(value); }
        public string Suffix { get => Get<string>(); set => Set(value); }
    }
    public class DataFormTextEditorAttribute : DataFormTextEditorWithAffixAttributeBase {
        public DataFormTextEditorAttribute() : base(EditorType.Text) { }
        public AutofillContentType AutofillContentType { get => Get<AutofillContentType>(); set => Set(value); }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormTextItem(this);
    }
    public class DataFormMaskedEditorAttribute : DataFormTextEditorWithAffixAttributeBase {
        public DataFormMaskedEditorAttribute() : base(EditorType.Mask) { }
        public string Mask { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// A placeholder character that is never assigned reads as '\0'.
        /// </summary>
        public char MaskPlaceholderChar { get => Get<char>(); set => Set(value); }
        public AutofillContentType AutofillContentType { get => Get<AutofillContentType>(); set => Set(value); }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormMaskedItem(this);
    }
    public class DataFormNumericEditorAttribute : DataFormTextEditorWithAffixAttributeBase {
        public DataFormNumericEditorAttribute() : base(EditorType.Numeric) { }
        public bool AllowLooping { get => Get<bool>(); set => Set(value); }
        public int StepValue { get => Get<int>(); set => Set(value); }
        /// <summary>
        /// An unset MinValue or MaxValue reads as 0 through Get, the same as an explicit 0.
        /// </summary>
        public int MinValue { get => Get<int>(); set => Set(value); }
        public int MaxValue { get => Get<int>(); set => Set(value); }
        public int MaxDecimalDigitCount { get => Get<int>(); set => Set(value); }
        public bool SelectValueOnFocus { get => Get<bool>(); set => Set(value); }
        public bool AllowNullValue { get => Get<bool>(); set => Set(value); }
        public UpDownIconAlignment UpDownIconAlignment { get => Get<UpDownIconAlignment>(); set => Set(value); }
        public bool IsUpDownIconVisible { get => Get<bool>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormNumericItem(this);
    }
    /// <summary>
    /// Derives from the text base without affixes and uses its own PasswordAutofillContentType.
    /// </summary>
    public class DataFormPasswordEditorAttribute : DataFormTextEditorAttributeBase {
        public DataFormPasswordEditorAttribute() : base(EditorType.Password) { }
        public PasswordAutofillContentType AutofillContentType { get => Get<PasswordAutofillContentType>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormPasswordItem(this);
    }
    public class DataFormMultilineEditorAttribute : DataFormTextEditorAttributeBase {
        public DataFormMultilineEditorAttribute() : base(EditorType.MultilineText) { }
        public int MinLineCount { get => Get<int>(); set => Set(value); }
        public int MaxLineCount { get => Get<int>(); set => Set(value); }
        public AutofillContentType AutofillContentType { get => Get<AutofillContentType>(); set => Set(value); }
        public int MaxCharacterCount { get => Get<int>(); set => Set(value); }
        public OverflowMode MaxCharacterCountOverflowMode { get => Get<OverflowMode>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormMultilineItem(this);
    }
    public class DataFormDateEditorAttribute : DataFormTextEditorAttributeBase {
        public DataFormDateEditorAttribute() : base(EditorType.Date) { }
        /// <summary>
        /// Dates are strings because DateTime cannot appear in an attribute argument. MinDateValue
        /// and MaxDateValue convert them on each read.
        /// </summary>
        public string MinDate { get => Get<string>(); set => Set(value); }
        public string MaxDate { get => Get<string>(); set => Set(value); }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        public DateAutofillContentType AutofillContentType { get => Get<DateAutofillContentType>(); set => Set(value); }
        internal DateTime MinDateValue => AttributeValueParser.ToDate(MinDate);
        internal DateTime MaxDateValue => AttributeValueParser.ToDate(MaxDate);
        internal override DataFormItem CreateItem() => new DataFormDateItem(this);
    }
    public class DataFormTimeEditorAttribute : DataFormTextEditorAttributeBase {
        public DataFormTimeEditorAttribute() : base(EditorType.Time) { }
        public string DisplayFormat { get => Get<string>(); set => Set(value); }
        internal override DataFormItem CreateItem() => new DataFormTimeItem(this);
    }
    /// <summary>
    /// Derives directly from the editor base, so it has no label, placeholder or keyboard settings.
    /// </summary>
    public class DataFormSwitchEditorAttribute : DataFormEditorAttributeBase {
        public DataFormSwitchEditorAttribute() : base(EditorType.Switch) { }
        public LayoutAlignment EditorHorizontalAlignment { get => Get<LayoutAlignment>(); set => Set(value); }
        /// <summary>
        /// Colours are strings because Color cannot be an attribute argument. OnColorValue and
        /// ThumbColorValue convert them on each read.
        /// </summary>
        public string OnColor { get => Get<string>(); set => Set(value); }
        public string ThumbColor { get => Get<string>(); set => Set(value); }
        internal Color OnColorValue => AttributeValueParser.ToColor(OnColor);
        internal Color ThumbColorValue => AttributeValueParser.ToColor(ThumbColor);
        internal override DataFormItem CreateItem() => new DataFormSwitchItem(this);
    }
}
