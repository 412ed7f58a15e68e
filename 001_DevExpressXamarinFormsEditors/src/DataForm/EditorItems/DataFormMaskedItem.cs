namespace DevExpress.XamarinForms.DataForm {
    using DevExpress.XamarinForms.DataForm.Internal;
    using DevExpress.XamarinForms.Editors;
    using DevExpress.XamarinForms.Core.Internal;
    using Xamarin.Forms;

    public class DataFormMaskedItem:
        DataFormTextItemWithAffixBase
    {
        static DataFormMaskedItem() {
            var c = BindableRegistrar.New<DataFormMaskedItem>();
            MaskProperty = c.Create(p => p.Mask).AsProperty();
            AutofillContentTypeProperty = c.Create(p => p.AutofillContentType).AsProperty();
            MaskPlaceholderCharProperty = c.Create(p => p.MaskPlaceholderChar).WithDefaultValue('_').AsProperty();
            MaxCharacterCountProperty = c.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = c.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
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

        internal DataFormMaskedItem(DataFormMaskedEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("Mask"))
                Mask = editorAttribute.Mask;
            if(editorAttribute.IsSet("MaskPlaceholderChar"))
                MaskPlaceholderChar = editorAttribute.MaskPlaceholderChar;
            if(editorAttribute.IsSet("AutofillContentType"))
                AutofillContentType = editorAttribute.AutofillContentType;
            if(editorAttribute.IsSet("DisplayFormat"))
                DisplayFormat = editorAttribute.DisplayFormat;
            if(editorAttribute.IsSet("MaxCharacterCount"))
                MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if(editorAttribute.IsSet("MaxCharacterCountOverflowMode"))
                MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }

        internal override System.Type GetDefaultPropertyType() => typeof(string);
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            var e = editor as TextEdit;
            e.DisplayFormat = displayFormat;
        }
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            var textEdit = (TextEdit)editor;

            var m = PropertyMapper.Create<DataFormMaskedItem, TextEdit>(this, textEdit);
            m.RegisterMapping(DataFormMaskedItem.MaskProperty, (e, v) => e.Mask = v);
            m.RegisterMapping(DataFormMaskedItem.MaskPlaceholderCharProperty, (e, v) => e.MaskPlaceholderChar = v);
            m.RegisterMapping(DataFormMaskedItem.AutofillContentTypeProperty, (e, v) => e.AutofillContentType = v);
            m.RegisterMapping(DataFormMaskedItem.MaxCharacterCountProperty, (e, v) => e.MaxCharacterCount = v);
            m.RegisterMapping(DataFormMaskedItem.MaxCharacterCountOverflowModeProperty, (e, v) => e.MaxCharacterCountOverflowMode = v);
            m.RegisterMapping(DataFormTextItemWithAffixBase.PrefixProperty, (e, v) => e.Prefix = v);
            m.RegisterMapping(DataFormTextItemWithAffixBase.SuffixProperty, (e, v) => e.Suffix = v);
            m.RegisterMapping(DataFormTextItemBase.PlaceholderProperty, (e, v) => e.PlaceholderText = v);
            m.RegisterMapping(DataFormTextItemBase.KeyboardProperty, (e, v) => e.Keyboard = v);
            return m;
        }
    }
}
