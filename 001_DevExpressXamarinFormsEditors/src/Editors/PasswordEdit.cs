/*
 * A password editor on TextEditBase that exposes bindable properties for an autofill type, a
 * show-password icon, a hide-password icon, icon visibility and icon color. When either icon
 * source is replaced, the change callback passes the old source, the new source and a handler to
 * OnIconChanged. The handler reports property changes inside that source through
 * RaiseIconPropertyChanged, tagged with the icon type. When the binding context changes, both icon
 * sources are given the inherited context. The theme style is cast once and cached.
 */
using DevExpress.XamarinForms.Editors.Themes;
using System.ComponentModel;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    [PseudoClass("plain")]
    [PseudoClass("outlined")]
    [PseudoClass("solid")]
    public class PasswordEdit : TextEditBase {
        /// <summary>
        /// This registrar is shared by most of the properties below. PasswordIconVisibility is
        /// registered through BindingUtils instead.
        /// </summary>
        static readonly Core.Internal.BindableRegistrar<PasswordEdit> builder = Core.Internal.BindableRegistrar.New<PasswordEdit>();
        #region Bindable Properties
        #region AutofillContentType
        /// <summary>
        /// No default is set here. The property type is PasswordAutofillContentType, not the
        /// AutofillContentType that MultilineEdit uses.
        /// </summary>
        public static readonly BindableProperty AutofillContentTypeProperty = builder.Create(t => t.AutofillContentType)
            .AsProperty();
        #endregion AutofillContentType
        #region ShowPasswordIcon
        public static readonly BindableProperty ShowPasswordIconProperty = builder.Create(t => t.ShowPasswordIcon)
            .WithDefaultValue(default(ImageSource))
            .WhenChanged((PasswordEdit e, ImageSource o, ImageSource n) => {
                // The handler passed here turns a property change on the show-password source into
                // IconType.ShowPassword. Replacing the source calls OnIconChanged with both the
                // outgoing and the incoming source.
                e.OnIconChanged(o, n, e.OnShowPasswordIconPropertyChanged);
            })
            .AsProperty();
        #endregion ShowPasswordIcon
        #region HidePasswordIcon
        public static readonly BindableProperty HidePasswordIconProperty = builder.Create(t => t.HidePasswordIcon)
            .WithDefaultValue(default(ImageSource))
            .WhenChanged((PasswordEdit e, ImageSource o, ImageSource n) => {
                e.OnIconChanged(o, n, e.OnHidePasswordIconPropertyChanged);
            })
            .AsProperty();
        #endregion HidePasswordIcon  
        #region PasswordIconVisibility 
        /// <summary>
        /// The default is IconVisibility.Always.
        /// </summary>
        public static readonly BindableProperty PasswordIconVisibilityProperty = Core.Internal.BindingUtils.Instance.CreateBindableProperty<PasswordEdit, IconVisibility>(t => t.PasswordIconVisibility, IconVisibility.Always);
        #endregion PasswordIconVisibility
        #region PasswordIconColor
        /// <summary>
        /// The default is a Color built from double.NaN.
        /// </summary>
        public static readonly BindableProperty PasswordIconColorProperty = builder.Create(t => t.PasswordIconColor)
            .WithDefaultValue(new Color(double.NaN))
            .AsProperty();
        #endregion PasswordIconColor
        #endregion Bindable Properties
        public PasswordAutofillContentType AutofillContentType {
            get { return (PasswordAutofillContentType)GetValue(AutofillContentTypeProperty); }
            set { SetValue(AutofillContentTypeProperty, value); }
        }
        public ImageSource ShowPasswordIcon {
            get { return (ImageSource)GetValue(ShowPasswordIconProperty); }
            set { SetValue(ShowPasswordIconProperty, value); }
        }
        public ImageSource HidePasswordIcon {
            get { return (ImageSource)GetValue(HidePasswordIconProperty); }
            set { SetValue(HidePasswordIconProperty, value); }
        }
        public IconVisibility PasswordIconVisibility {
            get { return (IconVisibility)GetValue(PasswordIconVisibilityProperty); }
            set { SetValue(PasswordIconVisibilityProperty, value); }
        }
        public Color PasswordIconColor {
            get { return (Color)GetValue(PasswordIconColorProperty); }
            set { SetValue(PasswordIconColorProperty, value); }
        }
        PasswordEditStyle defaultThemeStyle;
        internal new PasswordEditStyle DefaultThemeStyle => defaultThemeStyle ??= (PasswordEditStyle)base.DefaultThemeStyle;
        protected override void OnBindingContextChanged() {
            // The base runs first, then both icon sources receive the inherited context. Either
            // source may still be null, since both default to null.
            base.OnBindingContextChanged();
            SetInheritedContext(ShowPasswordIcon);
            SetInheritedContext(HidePasswordIcon);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new PasswordEditStyle(this);
        }
        /// <summary>
        /// Only the property name travels on. The sender is dropped and IconType.ShowPassword
        /// identifies which icon changed.
        /// </summary>
        void OnShowPasswordIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.ShowPassword, e.PropertyName);
        }
        /// <summary>
        /// Does the same for the hide-password source, tagged IconType.HidePassword.
        /// </summary>
        void OnHidePasswordIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.HidePassword, e.PropertyName);
        }
    }
}
