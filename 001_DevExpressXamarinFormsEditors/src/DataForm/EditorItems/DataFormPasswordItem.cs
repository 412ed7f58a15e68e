/*
 * Describes a form item that edits a string with a PasswordEdit. Its three bindable properties
 * cover autofill type, character limit and overflow mode. They are taken from a
 * DataFormPasswordEditorAttribute when one is given, and RegisterMapper forwards them to the
 * editor together with the inherited placeholder and keyboard settings. Unlike the text and
 * numeric items, it has no prefix or suffix mappings and no display format handling.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.DataForm.Internal;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;

namespace DevExpress.XamarinForms.DataForm {
    public class DataFormPasswordItem : DataFormTextItemBase {
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;

        /// <summary>
        /// Registers the three bindable properties from property-selector expressions.
        /// RegisterMapper uses the resulting fields as keys.
        /// </summary>
        static DataFormPasswordItem() {
            var registrar = BindableRegistrar.New<DataFormPasswordItem>();
            AutofillContentTypeProperty = registrar.Create(p => p.AutofillContentType).AsProperty();
            MaxCharacterCountProperty = registrar.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrar.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }

        public PasswordAutofillContentType AutofillContentType {
            get { return (PasswordAutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }

        public int MaxCharacterCount {
            get { return (int)GetValue(MaxCharacterCountProperty); }
            set { SetValue(MaxCharacterCountProperty, value); }
        }

        public OverflowMode MaxCharacterCountOverflowMode {
            get { return (OverflowMode)GetValue(MaxCharacterCountOverflowModeProperty); }
            set { SetValue(MaxCharacterCountOverflowModeProperty, value); }
        }

        internal override EditorType EditorType { get { return EditorType.Password; } }

        public DataFormPasswordItem() {
        }
        /// <summary>
        /// After the base constructor applies the shared text settings, each password setting is
        /// copied only when the attribute marks it as set, so omitted settings keep their
        /// registered defaults.
        /// </summary>
        internal DataFormPasswordItem(DataFormPasswordEditorAttribute editorAttribute)
            : base(editorAttribute) {
            if (editorAttribute.IsSet(nameof(AutofillContentType))) {
                AutofillContentType = editorAttribute.AutofillContentType;
            }
            if(editorAttribute.IsSet(nameof(MaxCharacterCount)))
                MaxCharacterCount = editorAttribute.MaxCharacterCount;
            if(editorAttribute.IsSet(nameof(MaxCharacterCountOverflowMode)))
                MaxCharacterCountOverflowMode = editorAttribute.MaxCharacterCountOverflowMode;
        }

        /// <summary>
        /// The bound property is assumed to be a string by default.
        /// </summary>
        internal override System.Type GetDefaultPropertyType() {
            return typeof(string);
        }

        /// <summary>
        /// Returns a PasswordEdit, which RegisterMapper casts back to PasswordEdit.
        /// </summary>
        private protected sealed override VisualElement CreateEditor() {
            return new PasswordEdit();
        }
        /// <summary>
        /// Each mapping casts the raw bindable value to the editor property's type. Placeholder is
        /// written to PlaceholderText, and Keyboard comes from the base class.
        /// </summary>
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            var mapper = PropertyMapper.Create<DataFormPasswordItem, PasswordEdit>(this, (PasswordEdit)editor);
            mapper.RegisterMapping(AutofillContentTypeProperty, (e, v) => e.AutofillContentType = (PasswordAutofillContentType)v);
            mapper.RegisterMapping(MaxCharacterCountProperty, (e, v) => e.MaxCharacterCount = (int)v);
            mapper.RegisterMapping(MaxCharacterCountOverflowModeProperty, (e, v) => e.MaxCharacterCountOverflowMode = (OverflowMode)v);
            mapper.RegisterMapping(PlaceholderProperty, (e, v) => e.PlaceholderText = (string)v);
            mapper.RegisterMapping(KeyboardProperty, (e, v) => e.Keyboard = (Keyboard)v);
            return mapper;
        }
    }
}
