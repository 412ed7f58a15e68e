/*
 * Base style for text editors that adds a character counter indent, resolved against a typed owner
 * that is cast once and cached.
 */
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public abstract class TextEditBaseStyle : EditBaseStyle {
        public static readonly BindableProperty CharacterCounterIndentProperty = BindableRegistrar<TextEditBase>.Register(it => it.CharacterCounterIndent).AsProperty();
        private TextEditBase ownerEdit;

        protected TextEditBaseStyle(TextEditBase ownerEdit) : base(ownerEdit) {
        }

        public double CharacterCounterIndent {
            get => (double)GetValue(CharacterCounterIndentProperty);
            set => SetValue(CharacterCounterIndentProperty, value);
        }

        /// <summary>
        /// Example: with the editor's indent set to 8 and the style's indent 4, the result is 8;
        /// with nothing set on the editor, it is 4.
        /// </summary>
        public double ActualCharacterCounterIndent => OwnerEdit.IsSet(TextEditBase.CharacterCounterIndentProperty) ? OwnerEdit.CharacterCounterIndent : CharacterCounterIndent;

        protected TextEditBase OwnerEdit => ownerEdit ?? (ownerEdit = (TextEditBase)base.OwnerEdit);
    }
}
