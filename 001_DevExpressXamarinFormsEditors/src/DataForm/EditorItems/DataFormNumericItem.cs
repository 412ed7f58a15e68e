/*
 * Describes a form item that edits a number with a NumericEdit spin editor. Nine bindable
 * properties are registered in the static constructor. They are filled from a
 * DataFormNumericEditorAttribute when the item is built from one, and RegisterMapper pushes them
 * onto the editor. Values are converted and compared as nullable decimals, so numbers of different
 * types that hold the same amount count as equal. The default display format depends on the actual
 * CLR type of the bound property.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Core.Internal;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormNumericItem : DataFormTextItemWithAffixBase {
        public static readonly BindableProperty AllowLoopingProperty;
        public static readonly BindableProperty StepValueProperty;
        public static readonly BindableProperty MinValueProperty;
        public static readonly BindableProperty MaxValueProperty;
        public static readonly BindableProperty MaxDecimalDigitCountProperty;
        public static readonly BindableProperty SelectValueOnFocusProperty;
        public static readonly BindableProperty AllowNullValueProperty;
        public static readonly BindableProperty UpDownIconAlignmentProperty;
        public static readonly BindableProperty IsUpDownIconVisibleProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;

        /// <summary>
        /// Registers each bindable property from a property-selector expression on this class. The
        /// resulting fields back the CLR properties below and are the keys RegisterMapper uses.
        /// </summary>
        static DataFormNumericItem() {
            var registrar = BindableRegistrar.New<DataFormNumericItem>();
            AllowLoopingProperty = registrar.Create(x => x.AllowLooping).AsProperty();
            StepValueProperty = registrar.Create(x => x.StepValue).AsProperty();
            MinValueProperty = registrar.Create(x => x.MinValue).AsProperty();
            MaxValueProperty = registrar.Create(x => x.MaxValue).AsProperty();
            MaxDecimalDigitCountProperty = registrar.Create(x => x.MaxDecimalDigitCount).AsProperty();
            SelectValueOnFocusProperty = registrar.Create(x => x.SelectValueOnFocus).AsProperty();
            AllowNullValueProperty = registrar.Create(x => x.AllowNullValue).AsProperty();
            UpDownIconAlignmentProperty = registrar.Create(x => x.UpDownIconAlignment).AsProperty();
            IsUpDownIconVisibleProperty = registrar.Create(x => x.IsUpDownIconVisible).AsProperty();
        }

        public bool AllowLooping {
            get { return (bool)GetValue(AllowLoopingProperty); }
            set { SetValue(AllowLoopingProperty, value); }
        }
        public decimal StepValue {
            get { return (decimal)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }
        public decimal MinValue {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public decimal MaxValue {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public int MaxDecimalDigitCount {
            get { return (int)GetValue(MaxDecimalDigitCountProperty); }
            set { SetValue(MaxDecimalDigitCountProperty, value); }
        }
        public bool SelectValueOnFocus {
            get { return (bool)GetValue(SelectValueOnFocusProperty); }
            set { SetValue(SelectValueOnFocusProperty, value); }
        }
        public bool AllowNullValue {
            get { return (bool)GetValue(AllowNullValueProperty); }
            set { SetValue(AllowNullValueProperty, value); }
        }
        public UpDownIconAlignment UpDownIconAlignment {
            get { return (UpDownIconAlignment)GetValue(UpDownIconAlignmentProperty); }
            set { SetValue(UpDownIconAlignmentProperty, value); }
        }
        public bool IsUpDownIconVisible {
            get { return (bool)GetValue(IsUpDownIconVisibleProperty); }
            set { SetValue(IsUpDownIconVisibleProperty, value); }
        }

        internal override EditorType EditorType { get { return EditorType.Numeric; } }

        /// <summary>
        /// Copies only the values the attribute marks as set, so any property the attribute leaves
        /// out keeps its registered default or an earlier value. For example, an attribute that
        /// sets only MinValue = 0 and MaxValue = 100 leaves StepValue and AllowLooping untouched.
        /// </summary>
        void ApplyAttribute(DataFormNumericEditorAttribute editorAttribute) {
            if(editorAttribute.IsSet(nameof(AllowLooping)))
                AllowLooping = editorAttribute.AllowLooping;
            if(editorAttribute.IsSet(nameof(StepValue)))
                StepValue = editorAttribute.StepValue;
            if(editorAttribute.IsSet(nameof(MinValue)))
                MinValue = editorAttribute.MinValue;
            if(editorAttribute.IsSet(nameof(MaxValue)))
                MaxValue = editorAttribute.MaxValue;
            if(editorAttribute.IsSet(nameof(MaxDecimalDigitCount)))
                MaxDecimalDigitCount = editorAttribute.MaxDecimalDigitCount;
            if(editorAttribute.IsSet(nameof(SelectValueOnFocus)))
                SelectValueOnFocus = editorAttribute.SelectValueOnFocus;
            if(editorAttribute.IsSet(nameof(AllowNullValue)))
                AllowNullValue = editorAttribute.AllowNullValue;
            if(editorAttribute.IsSet(nameof(UpDownIconAlignment)))
                UpDownIconAlignment = editorAttribute.UpDownIconAlignment;
            if(editorAttribute.IsSet(nameof(IsUpDownIconVisible)))
                IsUpDownIconVisible = editorAttribute.IsUpDownIconVisible;
        }

        public DataFormNumericItem() {
        }
        /// <summary>
        /// The base constructor runs first with the same attribute, then ApplyAttribute layers the
        /// numeric settings on top.
        /// </summary>
        internal DataFormNumericItem(DataFormNumericEditorAttribute editorAttribute)
            : base(editorAttribute) {
            ApplyAttribute(editorAttribute);
        }

        /// <summary>
        /// The default bound type is decimal, matching the decimal type of MinValue, MaxValue and
        /// StepValue.
        /// </summary>
        internal override System.Type GetDefaultPropertyType() {
            return typeof(decimal);
        }

        /// <summary>
        /// Builds a NumericEdit with its text aligned to the start. RegisterMapper casts the editor
        /// back to NumericEdit, so the two must stay in step.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() {
            return new NumericEdit { TextHorizontalAlignment = TextAlignment.Start };
        }
        /// <summary>
        /// Reads the item's current value and converts it with the same rules that IsValuesEquals
        /// uses.
        /// </summary>
        internal decimal? GetDecimalValue() {
            return GetDecimalValue(GetValue());
        }
        /// <summary>
        /// Null yields null. Any other value goes through Convert.ChangeType to decimal. A value
        /// outside the decimal range, such as a double of 1e30, raises OverflowException and is
        /// returned as null, while other conversion exceptions propagate to the caller.
        /// </summary>
        decimal? GetDecimalValue(object sourceValue) {
            if (sourceValue == null)
                return null;
            try {
                return (decimal?)Convert.ChangeType(sourceValue, typeof(decimal));
            }
            catch (OverflowException) {
                return null;
            }
        }
        /// <summary>
        /// Chosen from the actual type of the bound property rather than the default type. Decimal
        /// uses general format, so 3.14159m shows as 3.14159, while float and double use two fixed
        /// decimals, so 3.14159 shows as 3.14. Any other type, such as int, gets an empty string.
        /// </summary>
        protected override string DefaultDisplayFormat {
            get {
                System.Type type = GetActualPropertyType();
                if (type == typeof(decimal))
                    return "{0:G}";
                else if (type == typeof(float) || type == typeof(double))
                    return "{0:f2}";
                return string.Empty;
            }
        }
        /// <summary>
        /// Passes the format string straight to the NumericEdit built by CreateEditor.
        /// </summary>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            (editor as NumericEdit).DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Binds each numeric item property to the matching NumericEdit property, and every lambda
        /// casts the raw value to that property's type. Prefix, Suffix and Placeholder come from
        /// base classes, and Placeholder is written to PlaceholderText.
        /// </summary>
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            var mapper = PropertyMapper.Create<DataFormNumericItem, NumericEdit>(this, (NumericEdit)editor);
            mapper.RegisterMapping(AllowLoopingProperty, (e, v) => e.AllowLooping = (bool)v);
            mapper.RegisterMapping(StepValueProperty, (e, v) => e.StepValue = (decimal)v);
            mapper.RegisterMapping(MinValueProperty, (e, v) => e.MinValue = (decimal)v);
            mapper.RegisterMapping(MaxValueProperty, (e, v) => e.MaxValue = (decimal)v);
            mapper.RegisterMapping(MaxDecimalDigitCountProperty, (e, v) => e.MaxDecimalDigitCount = (int)v);
            mapper.RegisterMapping(SelectValueOnFocusProperty, (e, v) => e.SelectValueOnFocus = (bool)v);
            mapper.RegisterMapping(AllowNullValueProperty, (e, v) => e.AllowNullValue = (bool)v);
            mapper.RegisterMapping(UpDownIconAlignmentProperty, (e, v) => e.UpDownIconAlignment = (UpDownIconAlignment)v);
            mapper.RegisterMapping(IsUpDownIconVisibleProperty, (e, v) => e.IsUpDownIconVisible = (bool)v);
            mapper.RegisterMapping(PrefixProperty, (e, v) => e.Prefix = (string)v);
            mapper.RegisterMapping(SuffixProperty, (e, v) => e.Suffix = (string)v);
            mapper.RegisterMapping(PlaceholderProperty, (e, v) => e.PlaceholderText = (string)v);
            return mapper;
        }

        /// <summary>
        /// Both values are converted to nullable decimal first, so int 5 and double 5.0 are equal
        /// and two nulls are equal. Because an overflowing value becomes null, it also compares
        /// equal to null or to another overflowing value.
        /// </summary>
        internal override bool IsValuesEquals(object value1, object value2) {
            decimal? decimalValue1 = GetDecimalValue(value1);
            decimal? decimalValue2 = GetDecimalValue(value2);
            return decimalValue1 == decimalValue2;
        }
    }
}
