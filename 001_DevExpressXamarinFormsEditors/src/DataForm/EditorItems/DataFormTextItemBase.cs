using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    /// <summary>
    /// A base class for the <see cref="DataFormTextItem"/> and <see cref="DataFormPasswordItem"/> classes.
    /// Is intended to simplify the implementation of a data form item that represents a textual <see cref="Editors.EditBase"/> view.
    /// </summary>
    /// <seealso cref="DataFormTextItem"/>
    /// <seealso cref="DataFormPasswordItem"/>
    public abstract class DataFormTextItemBase : DataFormItem {
        /// <summary>
        /// Identifies the <see cref="InplaceLabelText"/> dependency property.
        /// </summary>
        public static readonly BindableProperty InplaceLabelTextProperty;
        /// <summary>
        /// Identifies the <see cref="IsInplaceLabelFloating"/> dependency property.
        /// </summary>
        public static readonly BindableProperty IsInplaceLabelFloatingProperty;
        /// <summary>
        /// Identifies the  <see cref="Placeholder"/> dependency property.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty;
        /// <summary>
        /// Identifies the  <see cref="Keyboard"/> dependency property.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty;

        /// <summary>
        /// Registers the bindable properties once per type. InplaceLabelText and Placeholder
        /// default to null and IsInplaceLabelFloating to false, because only Keyboard is given an
        /// explicit default.
        /// </summary>
        static DataFormTextItemBase() {
            var registrator = BindableRegistrar.New<DataFormTextItemBase>();
            InplaceLabelTextProperty = registrator.Create(p => p.InplaceLabelText).AsProperty();
            IsInplaceLabelFloatingProperty = registrator.Create(p => p.IsInplaceLabelFloating).AsProperty();
            PlaceholderProperty = registrator.Create(p => p.Placeholder).AsProperty();
            // Keyboard.Default is used when neither the item nor its attribute supplies a
            // keyboard, so the getter never returns null unless null is assigned.
            KeyboardProperty = registrator.Create(p => p.Keyboard)
                .WithDefaultValue(Keyboard.Default)
                .AsProperty();
        }
        /// <summary>
        /// Gets or sets the inplace label text. 
        /// </summary>
        public string InplaceLabelText {
            get { return (string)GetValue(InplaceLabelTextProperty); }
            set { SetValue(InplaceLabelTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the inplace label is floating or static.
        /// </summary>
        public bool IsInplaceLabelFloating {
            get { return (bool)GetValue(IsInplaceLabelFloatingProperty); }
            set { SetValue(IsInplaceLabelFloatingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the placeholder text.
        /// </summary>
        public string Placeholder {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        /// <summary>
        /// Gets or sets a type of keyboard that is used for the entry of text input in the current editor.
        /// </summary>
        public Keyboard Keyboard {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormTextItemBase"/> class.
        /// </summary>
        protected DataFormTextItemBase() { }
        /// <summary>
        /// Copies only the attribute values that were explicitly set. Unset ones keep the bindable
        /// defaults and leave the property unset on this item, which CustomizeEditor relies on.
        /// </summary>
        internal DataFormTextItemBase(DataFormTextEditorAttributeBase editorAttribute) : base(editorAttribute) {
            if(editorAttribute.IsSet(nameof(DataFormTextEditorAttributeBase.InplaceLabelText))) {
                InplaceLabelText = editorAttribute.InplaceLabelText;
            }
            if(editorAttribute.IsSet(nameof(DataFormTextEditorAttributeBase.IsInplaceLabelFloating))) {
                IsInplaceLabelFloating = editorAttribute.IsInplaceLabelFloating;
            }
            if(editorAttribute.IsSet(nameof(DataFormTextEditorAttributeBase.Placeholder))) {
                Placeholder = editorAttribute.Placeholder;
            }
            // The attribute exposes the keyboard through KeyboardValue, so read that member rather
            // than Keyboard.
            if(editorAttribute.IsSet(nameof(DataFormTextEditorAttributeBase.Keyboard))) {
                Keyboard = editorAttribute.KeyboardValue;
            }
        }

        private protected override VisualElement CreateEditor() {
            return new TextEdit();
        }

        /// <summary>
        /// Editors that are not EditBase are left untouched. Placeholder and Keyboard are not
        /// applied here.
        /// </summary>
        internal override void CustomizeEditor(VisualElement editor) {
            if(editor is EditBase editorBase) {
                // Only locally set values are pushed, so the editor's own label defaults survive
                // when the item or attribute never specified them.
                if(IsSet(InplaceLabelTextProperty)) {
                    editorBase.LabelText = InplaceLabelText;
                }
                if(IsSet(IsInplaceLabelFloatingProperty)) {
                    editorBase.IsLabelFloating = IsInplaceLabelFloating;
                }
            }
        }
    }
}
