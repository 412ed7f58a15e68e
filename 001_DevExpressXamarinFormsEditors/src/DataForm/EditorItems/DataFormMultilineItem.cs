/*
 * Handles string fields that span several lines, on a MultilineEdit. The static constructor
 * registers line count bounds, autofill and character limit properties, and the attribute-based
 * constructor copies only those the attribute explicitly sets. RegisterMapper links them, with the
 * inherited placeholder and keyboard properties, to the MultilineEdit that CreateEditor builds.
 * Unlike the masked item it derives from DataFormTextItemBase, so it maps no prefix or suffix.
 */
namespace DevExpress.XamarinForms.DataForm {
    using DevExpress.XamarinForms.DataForm.Internal;
    using DevExpress.XamarinForms.Editors;
    using DevExpress.XamarinForms.Core.Internal;
    using Xamarin.Forms;

    public class DataFormMultilineItem:
        DataFormTextItemBase
    {
        static DataFormMultilineItem() {
            var registrar = BindableRegistrar.New<DataFormMultilineItem>();
            MinLineCountProperty = registrar.Create(it => it.MinLineCount).AsProperty();
            // MaxLineCount defaults to int.MaxValue, leaving the line count with no practical
            // upper bound until set; MinLineCount has no explicit default here.
            MaxLineCountProperty = registrar.Create(it => it.MaxLineCount).WithDefaultValue(int.MaxValue).AsProperty();
            AutofillContentTypeProperty = registrar.Create(it => it.AutofillContentType).AsProperty();
            MaxCharacterCountProperty = registrar.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrar.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }
        public static readonly BindableProperty MinLineCountProperty;
        public static readonly BindableProperty MaxLineCountProperty;
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;

        internal override EditorType EditorType => EditorType.MultilineText;

        public int MinLineCount {
            get => (int)GetValue(MinLineCountProperty);
            set => SetValue(MinLineCountProperty, value);
        }
        public int MaxLineCount {
            get => (int)GetValue(MaxLineCountProperty);
            set => SetValue(MaxLineCountProperty, value);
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

        public DataFormMultilineItem() { }

        /// <summary>
        /// IsSet guards keep the registered defaults for anything the attribute omits; for example,
        /// setting only MinLineCount = 3 leaves MaxLineCount at int.MaxValue. Nothing here checks
        /// that MinLineCount stays at or below MaxLineCount.
        /// </summary>
        internal DataFormMultilineItem(DataFormMultilineEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if(editorAttribute.IsSet("MinLineCount"))
                MinLineCount = editorAttribute.MinLineCount;
            if(editorAttribute.IsSet("MaxLineCount"))
                MaxLineCount = editorAttribute.MaxLineCount;
            if(editorAttribute.IsSet("AutofillContentType"))
                AutofillContentType = editorAttribute.AutofillContentType;
            if(editorAttribute.IsSet("MaxCharacterCount"))
                MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if(editorAttribute.IsSet("MaxCharacterCountOverflowMode"))
                MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }

        internal override System.Type GetDefaultPropertyType() => typeof(string);
        /// <summary>
        /// Sealed, so subclasses cannot swap the control, and RegisterMapper's cast to
        /// MultilineEdit stays valid.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() => new MultilineEdit();
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            // Throws InvalidCastException if handed any editor other than a MultilineEdit.
            var multilineEdit = (MultilineEdit)editor;

            var mapper = PropertyMapper.Create<DataFormMultilineItem, MultilineEdit>(this, multilineEdit);
            // Each mapping pairs an item property with a setter on the MultilineEdit; e is the
            // editor and v the item's value for that property.
            mapper.RegisterMapping(DataFormMultilineItem.MinLineCountProperty, (e, v) => e.MinLineCount = v);
            mapper.RegisterMapping(DataFormMultilineItem.MaxLineCountProperty, (e, v) => e.MaxLineCount = v);
            mapper.RegisterMapping(DataFormMultilineItem.AutofillContentTypeProperty, (e, v) => e.AutofillContentType = v);
            mapper.RegisterMapping(DataFormMultilineItem.MaxCharacterCountProperty, (e, v) => e.MaxCharacterCount = v);
            mapper.RegisterMapping(DataFormMultilineItem.MaxCharacterCountOverflowModeProperty, (e, v) => e.MaxCharacterCountOverflowMode = v);
            // Placeholder maps onto the editor's PlaceholderText, and Keyboard comes from
            // DataFormTextItemBase.
            mapper.RegisterMapping(DataFormTextItemBase.PlaceholderProperty, (e, v) => e.PlaceholderText = v);
            mapper.RegisterMapping(DataFormTextItemBase.KeyboardProperty, (e, v) => e.Keyboard = v);
            return mapper;
        }
    }
}
