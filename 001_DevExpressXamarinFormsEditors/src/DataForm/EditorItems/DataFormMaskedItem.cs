/*
 * Handles string fields entered through an input mask, on a TextEdit. The static constructor
 * registers the mask, placeholder character, autofill and character limit properties, and the
 * attribute-based constructor copies only those the attribute explicitly sets. RegisterMapper
 * links them to the editor, together with the prefix, suffix, placeholder and keyboard properties
 * of its base classes. CreateEditor is not overridden, so the control comes from the base class
 * chain, and both ApplyDisplayFormat and RegisterMapper need it to be a TextEdit.
 */
namespace DevExpress.XamarinForms.DataForm {
    using DevExpress.XamarinForms.DataForm.Internal;
    using DevExpress.XamarinForms.Editors;
    using DevExpress.XamarinForms.Core.Internal;
    using Xamarin.Forms;

    public class DataFormMaskedItem:
        DataFormTextItemWithAffixBase
    {
        static DataFormMaskedItem() {
            var registrar = BindableRegistrar.New<DataFormMaskedItem>();
            MaskProperty = registrar.Create(p => p.Mask).AsProperty();
            AutofillContentTypeProperty = registrar.Create(p => p.AutofillContentType).AsProperty();
            // MaskPlaceholderChar defaults to '_'; the other four properties get no explicit
            // default here.
            MaskPlaceholderCharProperty = registrar.Create(p => p.MaskPlaceholderChar).WithDefaultValue('_').AsProperty();
            MaxCharacterCountProperty = registrar.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrar.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }
        public static readonly BindableProperty MaskProperty;
        public static readonly BindableProperty MaskPlaceholderCharProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;

        public string Mask {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }
        public char MaskPlaceholderChar {
            get => (char)GetValue(MaskPlaceholderCharProperty);
            set => SetValue(MaskPlaceholderCharProperty, value);
        }
        public AutofillContentType AutofillContentType {
            get => (AutofillContentType)GetValue(AutofillContentTypeProperty);
            set => SetValue(AutofillContentTypeProperty, value);
        }
        public int MaxCharacterCount {
            get => (int)GetValue(MaxCharacterCountProperty);
            set => SetValue(MaxCharacterCountProperty, value);
        }
        public OverflowMode MaxCharacterCountOverflowMode {
            get => (OverflowMode)GetValue(MaxCharacterCountOverflowModeProperty);
            set => SetValue(MaxCharacterCountOverflowModeProperty, value);
        }

        internal override EditorType EditorType => EditorType.Mask;

        public DataFormMaskedItem() { }

        /// <summary>
        /// Same IsSet pattern as the other items: an attribute that sets Mask but not
        /// MaskPlaceholderChar keeps the '_' default.
        /// </summary>
        internal DataFormMaskedItem(DataFormMaskedEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("Mask"))
                Mask = editorAttribute.Mask;
            if(editorAttribute.IsSet("MaskPlaceholderChar"))
                MaskPlaceholderChar = editorAttribute.MaskPlaceholderChar;
            if(editorAttribute.IsSet("AutofillContentType"))
                AutofillContentType = editorAttribute.AutofillContentType;
            // DisplayFormat is declared on a base class and reaches the editor through
            // ApplyDisplayFormat, not through the mapper below.
            if(editorAttribute.IsSet("DisplayFormat"))
                DisplayFormat = editorAttribute.DisplayFormat;
            if(editorAttribute.IsSet("MaxCharacterCount"))
                MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if(editorAttribute.IsSet("MaxCharacterCountOverflowMode"))
                MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }

        internal override System.Type GetDefaultPropertyType() => typeof(string);
        /// <summary>
        /// The editor must be a TextEdit here, as in RegisterMapper.
        /// </summary>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            (editor as TextEdit).DisplayFormat = displayFormat;
        }
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            // The hard cast throws InvalidCastException if the base class supplies any other
            // control type.
            var textEdit = (TextEdit)editor;

            var mapper = PropertyMapper.Create<DataFormMaskedItem, TextEdit>(this, textEdit);
            // Each mapping pairs one item property with a setter lambda on the TextEdit, so e is
            // the editor and v the item's value for that property.
            mapper.RegisterMapping(DataFormMaskedItem.MaskProperty, (e, v) => e.Mask = v);
            mapper.RegisterMapping(DataFormMaskedItem.MaskPlaceholderCharProperty, (e, v) => e.MaskPlaceholderChar = v);
            mapper.RegisterMapping(DataFormMaskedItem.AutofillContentTypeProperty, (e, v) => e.AutofillContentType = v);
            mapper.RegisterMapping(DataFormMaskedItem.MaxCharacterCountProperty, (e, v) => e.MaxCharacterCount = v);
            mapper.RegisterMapping(DataFormMaskedItem.MaxCharacterCountOverflowModeProperty, (e, v) => e.MaxCharacterCountOverflowMode = v);
            // Prefix and Suffix come from DataFormTextItemWithAffixBase, which this item extends;
            // PlaceholderProperty maps onto the TextEdit's differently named PlaceholderText.
            mapper.RegisterMapping(DataFormTextItemWithAffixBase.PrefixProperty, (e, v) => e.Prefix = v);
            mapper.RegisterMapping(DataFormTextItemWithAffixBase.SuffixProperty, (e, v) => e.Suffix = v);
            mapper.RegisterMapping(DataFormTextItemBase.PlaceholderProperty, (e, v) => e.PlaceholderText = v);
            mapper.RegisterMapping(DataFormTextItemBase.KeyboardProperty, (e, v) => e.Keyboard = v);
            return mapper;
        }
    }
}
