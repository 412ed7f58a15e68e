/*
 * Describes a form item that edits a string with a TextEdit. Autofill type, character limit and
 * overflow mode are bindable properties, filled from a DataFormTextEditorAttribute when one is
 * given, along with the display format. RegisterMapper forwards them to the editor together with
 * the inherited prefix, suffix, placeholder and keyboard settings. The display format reaches the
 * editor through ApplyDisplayFormat rather than the mapper.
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
    public class DataFormTextItem : DataFormTextItemWithAffixBase {
        public static readonly BindableProperty AutofillContentTypeProperty;
        public static readonly BindableProperty MaxCharacterCountProperty;
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty;

        /// <summary>
        /// Registers the three bindable properties from property-selector expressions.
        /// RegisterMapper uses the resulting fields as keys.
        /// </summary>
        static DataFormTextItem() {
            var registrar = BindableRegistrar.New<DataFormTextItem>();
            AutofillContentTypeProperty = registrar.Create(it => it.AutofillContentType).AsProperty();
            MaxCharacterCountProperty = registrar.Create(p => p.MaxCharacterCount).AsProperty();
            MaxCharacterCountOverflowModeProperty = registrar.Create(p => p.MaxCharacterCountOverflowMode).AsProperty();
        }

        public AutofillContentType AutofillContentType {
            get { return (AutofillContentType)GetValue(AutofillContentTypeProperty); }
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

        internal override EditorType EditorType { get { return EditorType.Text; } }

        public DataFormTextItem() {
        }
        /// <summary>
        /// Runs after the base constructor. Each setting, DisplayFormat included, is copied only
        /// when the attribute marks it as set, so the others keep their defaults.
        /// </summary>
        internal DataFormTextItem(DataFormTextEditorAttribute editorAttribute) : base(editorAttribute) {
            if (editorAttribute.IsSet(nameof(AutofillContentType))) {
                AutofillContentType = editorAttribute.AutofillContentType;
            }
            if (editorAttribute.IsSet(nameof(DisplayFormat)))
                DisplayFormat = editorAttribute.DisplayFormat;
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
        /// Writes the format onto the TextEdit's DisplayFormat.
        /// </summary>
        protected override void ApplyDisplayFormat(VisualElement editor, string displayFormat) {
            (editor as TextEdit).DisplayFormat = displayFormat;
        }

        /// <summary>
        /// Each lambda casts the raw bindable value to the TextEdit property's type. The editor
        /// passed in must be a TextEdit, or the cast throws InvalidCastException. Placeholder is
        /// written to PlaceholderText.
        /// </summary>
        internal override IPropertyMapper RegisterMapper(VisualElement editor) {
            var mapper = PropertyMapper.Create<DataFormTextItem, TextEdit>(this, (TextEdit)editor);
            mapper.RegisterMapping(AutofillContentTypeProperty, (e, v) => e.AutofillContentType = (AutofillContentType)v);
            mapper.RegisterMapping(MaxCharacterCountProperty, (e, v) => e.MaxCharacterCount = (int)v);
            mapper.RegisterMapping(MaxCharacterCountOverflowModeProperty, (e, v) => e.MaxCharacterCountOverflowMode = (OverflowMode)v);
            mapper.RegisterMapping(PrefixProperty, (e, v) => e.Prefix = (string)v);
            mapper.RegisterMapping(SuffixProperty, (e, v) => e.Suffix = (string)v);
            mapper.RegisterMapping(PlaceholderProperty, (e, v) => e.PlaceholderText = (string)v);
            mapper.RegisterMapping(KeyboardProperty, (e, v) => e.Keyboard = (Keyboard)v);

            return mapper;
        }
    }
}
