/*
 * Handles DateTime fields in a data form through a DateEdit control. The static constructor
 * registers the date range and autofill properties, and the attribute-based constructor copies
 * only what the attribute explicitly sets. RegisterMapper links those properties, plus the
 * inherited placeholder, to the DateEdit that CreateEditor builds. Incoming values pass through
 * SetValue, which turns UTC dates into local time first.
 */
namespace DevExpress.XamarinForms.DataForm {
    using System;
    using DevExpress.XamarinForms.DataForm.Internal;
    using DevExpress.XamarinForms.Editors;
    using DevExpress.XamarinForms.Core.Internal;
    using Xamarin.Forms;

    public class DataFormDateItem:
        DataFormTextItemBase
    {
        /// <summary>
        /// The range defaults to DateTime.MinValue and DateTime.MaxValue, so dates are unrestricted
        /// until MinDate or MaxDate is assigned.
        /// </summary>
        static DataFormDateItem() {
            var registrar = BindableRegistrar.New<DataFormDateItem>();
            MinDateProperty = registrar.Create(it => it.MinDate).WithDefaultValue(DateTime.MinValue).AsProperty();
            MaxDateProperty = registrar.Create(it => it.MaxDate).WithDefaultValue(DateTime.MaxValue).AsProperty();
            AutofillContentTypeProperty = registrar.Create(it => it.AutofillContentType).AsProperty();
        }
        public static readonly BindableProperty MinDateProperty;
        public static readonly BindableProperty MaxDateProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;

        internal override EditorType EditorType => EditorType.Date;

        public DateTime MinDate {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }
        public DateTime MaxDate {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }
        public DateAutofillContentType AutofillContentType {
            get => (DateAutofillContentType)GetValue(AutofillContentTypeProperty);
            set => SetValue(AutofillContentTypeProperty, value);
        }
        public DataFormDateItem() { }

        /// <summary>
        /// Each IsSet guard keeps the default for any property the attribute leaves unset; an
        /// attribute that gives only MaxDate leaves MinDate at DateTime.MinValue.
        /// </summary>
        internal DataFormDateItem(DataFormDateEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("MinDate"))
                MinDate = editorAttribute.MinDateValue;
            if(editorAttribute.IsSet("MaxDate"))
                MaxDate = editorAttribute.MaxDateValue;
            if(editorAttribute.IsSet("DisplayFormat"))
                DisplayFormat = editorAttribute.DisplayFormat;
            if(editorAttribute.IsSet("AutofillContentType"))
                AutofillContentType = editorAttribute.AutofillContentType;
        }

        /// <summary>
        /// Takes the field value rather than a bindable property. A DateTime with Kind Utc is
        /// converted with ToLocalTime, while Local and Unspecified dates and non-date values pass
        /// through unchanged.
        /// </summary>
        public override void SetValue(object newValue) {
            try {
                if(newValue is DateTime) {
                    var date = (DateTime)newValue;
                    base.SetValue(date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date);
                } else {
                    base.SetValue(newValue);
                }
            } catch {
                base.SetValue(newValue);
            }
        }

        /// <summary>
        /// "d" is the .NET standard short-date format string.
        /// </summary>
        protected override string DefaultDisplayFormat => "d";
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            // Only a DateEdit takes the format; any other editor is left as is.
            if(editor is DateEdit)
                ((DateEdit)editor).DisplayFormat = displayFormat;
        }
        internal override Type GetDefaultPropertyType() => typeof(DateTime);
        private protected sealed override VisualElement CreateEditor() => new DateEdit();
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            // The cast requires the editor to be the DateEdit from CreateEditor; any other type
            // throws InvalidCastException.
            var dateEdit = (DateEdit)editor;

            var mapper = PropertyMapper.Create<DataFormDateItem, DateEdit>(this, dateEdit);
            mapper.RegisterMapping(DataFormDateItem.MinDateProperty, (e, v) => e.MinDate = v);
            mapper.RegisterMapping(DataFormDateItem.MaxDateProperty, (e, v) => e.MaxDate = v);
            mapper.RegisterMapping(DataFormDateItem.AutofillContentTypeProperty, (e, v) => e.AutofillContentType = v);
            mapper.RegisterMapping(DataFormTextItemBase.PlaceholderProperty, (e, v) => e.PlaceholderText = v);
            return mapper;
        }
    }
}
