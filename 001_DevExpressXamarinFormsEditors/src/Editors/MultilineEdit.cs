/*
 * A multiline text editor built on TextEditBase that adds an autofill content type and minimum and
 * maximum line counts as bindable properties, and supplies its own theme style. The constructor
 * sets the return key type to Default, and the theme style object is cast once and cached for
 * internal use.
 */
using DevExpress.XamarinForms.Editors.Internal;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// With this attribute, text placed inside the element in XAML is assigned to Text.
    /// </summary>
    [ContentProperty(nameof(Text))]
    [PseudoClass("plain")]
    [PseudoClass("outlined")]
    [PseudoClass("solid")]
    public class MultilineEdit : TextEditBase {
        #region Bindable Properties
        #region AutofillContentType
        public static readonly BindableProperty AutofillContentTypeProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MultilineEdit, AutofillContentType>(t => t.AutofillContentType, AutofillContentType.None);
        #endregion AutofillContentType
        #region MinLineCount
        /// <summary>
        /// MinLineCount defaults to 1 and MaxLineCount to int.MaxValue. Neither value is validated
        /// or clamped here, so a minimum above the maximum is not rejected by this class.
        /// </summary>
        public static readonly BindableProperty MinLineCountProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MultilineEdit, int>(t => t.MinLineCount, 1);
        #endregion MinLineCount
        #region MaxLineCount
        public static readonly BindableProperty MaxLineCountProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<MultilineEdit, int>(t => t.MaxLineCount, int.MaxValue);
        #endregion MaxLineCount
        #endregion Bindable Properties
        public AutofillContentType AutofillContentType {
            get { return (AutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public int MinLineCount {
            get { return (int)GetValue(MinLineCountProperty); }
            set { SetValue(MinLineCountProperty, value); }
        }
        public int MaxLineCount {
            get { return (int)GetValue(MaxLineCountProperty); }
            set { SetValue(MaxLineCountProperty, value); }
        }
        MultilineEditStyle defaultThemeStyle;
        /// <summary>
        /// The base style is cast on first access and cached. If the base style is not a
        /// MultilineEditStyle, the cast throws InvalidCastException. Because this member hides the
        /// base one, code holding a TextEditBase reference gets the uncast base style.
        /// </summary>
        internal new MultilineEditStyle DefaultThemeStyle => defaultThemeStyle ??= (MultilineEditStyle)base.DefaultThemeStyle;
        public MultilineEdit() {
            SetValueFromRenderer(ReturnTypeProperty, ReturnType.Default);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new MultilineEditStyle(this);
        }
    }
}
