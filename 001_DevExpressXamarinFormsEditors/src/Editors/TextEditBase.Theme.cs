/*
 * Caches the base theme style cast to TextEditBaseStyle behind a hiding property; the first read
 * casts and stores it, and later reads reuse it.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    public abstract partial class TextEditBase {
        TextEditBaseStyle defaultThemeStyle;
        internal new TextEditBaseStyle DefaultThemeStyle {
            get { return defaultThemeStyle ?? (defaultThemeStyle = (TextEditBaseStyle)base.DefaultThemeStyle); }
        }
    }
}
