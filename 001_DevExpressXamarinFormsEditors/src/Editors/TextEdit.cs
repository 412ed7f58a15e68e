/*
 * Adds the single-line text editor's own settings to the shared text-editor base. These are a
 * display format, an input mask with its placeholder character, an autofill content hint, and a
 * prefix and suffix with their own indent, font and colors. Each setting is a bindable property
 * registered through BindingUtils with a default, and the CLR properties only read and write those
 * stores. The default theme style is a TextEditStyle created for this editor and cached after the
 * first cast.
 */
using System.ComponentModel;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    public class TextEdit : TextEditBase {
        /// <summary>
        /// An empty string means no display format is set.
        /// </summary>
        public static readonly BindableProperty DisplayFormatProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, string>(t => t.DisplayFormat, string.Empty);
        /// <summary>
        /// An empty string means no mask is set.
        /// </summary>
        public static readonly BindableProperty MaskProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, string>(t => t.Mask, string.Empty);
        /// <summary>
        /// The underscore is the default placeholder character.
        /// </summary>
        public static readonly BindableProperty MaskPlaceholderCharProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, char>(t => t.MaskPlaceholderChar, '_');
        /// <summary>
        /// Defaults to None, so no autofill content type is requested.
        /// </summary>
        public static readonly BindableProperty AutofillContentTypeProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, AutofillContentType>(t => t.AutofillContentType, AutofillContentType.None);
        /// <summary>
        /// The suffix and prefix both default to empty strings.
        /// </summary>
        public static readonly BindableProperty SuffixProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, string>(t => t.Suffix, string.Empty);
        public static readonly BindableProperty PrefixProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, string>(t => t.Prefix, string.Empty);
        /// <summary>
        /// The affix indent and font size both default to 0.
        /// </summary>
        public static readonly BindableProperty AffixIndentProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, double>(t => t.AffixIndent, 0.0d);
        public static readonly BindableProperty AffixFontAttributesProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, FontAttributes>(t => t.AffixFontAttributes, FontAttributes.None);
        public static readonly BindableProperty AffixFontSizeProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, double>(t => t.AffixFontSize, 0.0d);
        /// <summary>
        /// A null default leaves the affix font family unset.
        /// </summary>
        public static readonly BindableProperty AffixFontFamilyProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, string>(t => t.AffixFontFamily, (string)null);
        /// <summary>
        /// The affix color and disabled affix color both default to Transparent.
        /// </summary>
        public static readonly BindableProperty AffixColorProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, Color>(t => t.AffixColor, Color.Transparent);
        public static readonly BindableProperty DisabledAffixColorProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEdit, Color>(t => t.DisabledAffixColor, Color.Transparent);
        /// <summary>
        /// Cached typed view of the base theme style, filled on first access.
        /// </summary>
        TextEditStyle defaultThemeStyle;
        public string DisplayFormat {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
        public string Mask {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }
        public char MaskPlaceholderChar {
            get { return (char)GetValue(MaskPlaceholderCharProperty); }
            set { SetValue(MaskPlaceholderCharProperty, value); }
        }
        public AutofillContentType AutofillContentType {
            get { return (AutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public string Suffix {
            get{ return (string)GetValue(SuffixProperty); }
            set{ SetValue(SuffixProperty, value); }
        }
        public string Prefix {
            get{ return (string)GetValue(PrefixProperty); }
            set{ SetValue(PrefixProperty, value); }
        }
        public double AffixIndent {
            get { return (double)GetValue(AffixIndentProperty); }
            set { SetValue(AffixIndentProperty, value); }
        }
        public FontAttributes AffixFontAttributes {
            get { return (FontAttributes)GetValue(AffixFontAttributesProperty); }
            set { SetValue(AffixFontAttributesProperty, value); }
        }
        /// <summary>
        /// FontSizeConverter lets a string value in markup, such as a number or a named size, be
        /// converted to the double stored here.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double AffixFontSize {
            get { return (double)GetValue(AffixFontSizeProperty); }
            set { SetValue(AffixFontSizeProperty, value); }
        }
        public string AffixFontFamily {
            get { return (string)GetValue(AffixFontFamilyProperty); }
            set { SetValue(AffixFontFamilyProperty, value); }
        }
        public Color AffixColor {
            get { return (Color)GetValue(AffixColorProperty); }
            set { SetValue(AffixColorProperty, value); }
        }
        public Color DisabledAffixColor {
            get { return (Color)GetValue(DisabledAffixColorProperty); }
            set { SetValue(DisabledAffixColorProperty, value); }
        }
        /// <summary>
        /// Returning a TextEditStyle here is what lets the cast in DefaultThemeStyle succeed.
        /// </summary>
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new TextEditStyle(this);
        }
        /// <summary>
        /// Hides the base property with a typed one; the first read casts the base style and caches
        /// it in defaultThemeStyle.
        /// </summary>
        internal new TextEditStyle DefaultThemeStyle {
            get { return defaultThemeStyle ?? (defaultThemeStyle = (TextEditStyle)base.DefaultThemeStyle); }
        }
    }
}
