/*
 * Theme style for a TextEdit that adds affix color, disabled affix color, affix indent and affix
 * font size on top of the character counter indent inherited from TextEditBaseStyle. Each Actual*
 * getter prefers the TextEdit's own value when it is set and otherwise returns the style value.
 */
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public class TextEditStyle : TextEditBaseStyle {
        /// <summary>
        /// Registrar typed to TextEditStyle; these property fields are distinct from the same-named
        /// ones on NumericEditStyle and ItemsEditBaseStyle.
        /// </summary>
        static readonly BindableRegistrar<TextEditStyle> registrar = BindableRegistrar.New<TextEditStyle>();
        public static readonly BindableProperty AffixColorProperty = registrar.Create(it => it.AffixColor).AsProperty();
        public static readonly BindableProperty DisabledAffixColorProperty = registrar.Create(it => it.DisabledAffixColor).AsProperty();
        public static readonly BindableProperty AffixIndentProperty = registrar.Create(it => it.AffixIndent).AsProperty();
        public static readonly BindableProperty AffixFontSizeProperty = registrar.Create(it => it.AffixFontSize).AsProperty();
        /// <summary>
        /// Typed owner cache, null until OwnerEdit is first read.
        /// </summary>
        private TextEdit ownerEdit;

        public TextEditStyle(TextEdit ownerEdit) : base(ownerEdit) {
        }

        public Color AffixColor {
            get { return (Color)GetValue(AffixColorProperty); }
            set { SetValue(AffixColorProperty, value); }
        }

        public Color DisabledAffixColor {
            get { return (Color)GetValue(DisabledAffixColorProperty); }
            set { SetValue(DisabledAffixColorProperty, value); }
        }
        public double AffixIndent {
            get { return (double)GetValue(AffixIndentProperty); }
            set { SetValue(AffixIndentProperty, value); }
        }
        [TypeConverter(typeof(FontSizeConverter))]
        public double AffixFontSize {
            get { return (double)GetValue(AffixFontSizeProperty); }
            set { SetValue(AffixFontSizeProperty, value); }
        }

        public Color ActualAffixColor => OwnerEdit.IsSet(TextEdit.AffixColorProperty) ? OwnerEdit.AffixColor : AffixColor;
        public Color ActualDisabledAffixColor => OwnerEdit.IsSet(TextEdit.DisabledAffixColorProperty) ? OwnerEdit.DisabledAffixColor : DisabledAffixColor;
        /// <summary>
        /// Example: with a style AffixIndent of 4 and the editor's AffixIndent set to 10, 10 is
        /// returned; with nothing set on the editor, 4.
        /// </summary>
        public double ActualAffixIndent => OwnerEdit.IsSet(TextEdit.AffixIndentProperty) ? OwnerEdit.AffixIndent : AffixIndent;
        public double ActualAffixFontSize => OwnerEdit.IsSet(TextEdit.AffixFontSizeProperty) ? OwnerEdit.AffixFontSize : AffixFontSize;

        /// <summary>
        /// Hides the base class's TextEditBase-typed OwnerEdit with a TextEdit-typed one, cast once
        /// and cached in ownerEdit.
        /// </summary>
        protected TextEdit OwnerEdit => ownerEdit ?? (ownerEdit = (TextEdit)base.OwnerEdit);
    }
}
