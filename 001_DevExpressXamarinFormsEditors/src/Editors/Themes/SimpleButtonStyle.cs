/*
 * Theme style for a SimpleButton. It covers colors for the normal, pressed and disabled states,
 * plus border, corner radius, padding, icon, font and shadow. Unlike the editor styles, it derives
 * from Element directly and keeps its owner button itself. The constructor attaches the style
 * under the button as its Parent and then runs ThemeManager.Initialize on it. Each Actual* getter
 * reads the button's own property when it is set and otherwise falls back to the style property,
 * so values set directly on a button take priority over the theme.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public class SimpleButtonStyle : Element {
        /// <summary>
        /// One registrar typed to this class creates every property field below from a lambda
        /// naming its CLR property.
        /// </summary>
        static readonly BindableRegistrar<SimpleButtonStyle> registrar = BindableRegistrar.New<SimpleButtonStyle>();
        public static readonly BindableProperty BackgroundColorProperty = registrar.Create(it => it.BackgroundColor).AsProperty();
        public static readonly BindableProperty DisabledBackgroundColorProperty = registrar.Create(it => it.DisabledBackgroundColor).AsProperty();
        public static readonly BindableProperty TextColorProperty = registrar.Create(it => it.TextColor).AsProperty();
        public static readonly BindableProperty PressedTextColorProperty = registrar.Create(it => it.PressedTextColor).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty = registrar.Create(it => it.DisabledTextColor).AsProperty();
        public static readonly BindableProperty BorderColorProperty = registrar.Create(it => it.BorderColor).AsProperty();
        public static readonly BindableProperty PressedBorderColorProperty = registrar.Create(it => it.PressedBorderColor).AsProperty();
        public static readonly BindableProperty DisabledBorderColorProperty = registrar.Create(it => it.DisabledBorderColor).AsProperty();
        public static readonly BindableProperty CornerRadiusProperty = registrar.Create(it => it.CornerRadius).AsProperty();
        public static readonly BindableProperty BorderThicknessProperty = registrar.Create(it => it.BorderThickness).AsProperty();
        public static readonly BindableProperty PaddingProperty = registrar.Create(it => it.Padding).AsProperty();
        public static readonly BindableProperty IconIndentProperty = registrar.Create(it => it.IconIndent).AsProperty();
        public static readonly BindableProperty IconColorProperty = registrar.Create(it => it.IconColor).AsProperty();
        public static readonly BindableProperty FontFamilyProperty = registrar.Create(it => it.FontFamily).AsProperty();
        public static readonly BindableProperty FontSizeProperty = registrar.Create(it => it.FontSize).AsProperty();
        public static readonly BindableProperty ShowShadowProperty = registrar.Create(it => it.ShowShadow).AsProperty();

        /// <summary>
        /// Parent and OwnerButton are both assigned before ThemeManager.Initialize(this) runs, so
        /// the style is already attached to its button when that call is made.
        /// </summary>
        public SimpleButtonStyle(SimpleButton ownerButton) {
            // Setting Parent places the style under the button in the Xamarin.Forms element tree
            // instead of leaving it detached.
            Parent = ownerButton;
            // Kept in a get-only property, so the owner cannot change after construction.
            OwnerButton = ownerButton;
            ThemeManager.Initialize(this);
        }

        public Color BackgroundColor {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
        public Color DisabledBackgroundColor {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }
        public Color TextColor {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public Color PressedTextColor {
            get { return (Color)GetValue(PressedTextColorProperty); }
            set { SetValue(PressedTextColorProperty, value); }
        }
        public Color DisabledTextColor {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }
        public Color BorderColor {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public Color PressedBorderColor {
            get { return (Color)GetValue(PressedBorderColorProperty); }
            set { SetValue(PressedBorderColorProperty, value); }
        }
        public Color DisabledBorderColor {
            get { return (Color)GetValue(DisabledBorderColorProperty); }
            set { SetValue(DisabledBorderColorProperty, value); }
        }
        /// <summary>
        /// A Xamarin.Forms CornerRadius holds a separate radius per corner, and ActualCornerRadius
        /// takes the whole struct from one source, never mixing corners from the button and the
        /// style.
        /// </summary>
        public CornerRadius CornerRadius {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        public double BorderThickness {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }
        /// <summary>
        /// A Thickness holds four sides; ActualPadding takes all four from either the button or the
        /// style.
        /// </summary>
        public Thickness Padding {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }
        public double IconIndent {
            get { return (double)GetValue(IconIndentProperty); }
            set { SetValue(IconIndentProperty, value); }
        }
        public Color IconColor {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }
        public string FontFamily {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// The converter lets a named size or a number written in XAML become the double this
        /// property stores.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public bool ShowShadow {
            get { return (bool)GetValue(ShowShadowProperty); }
            set { SetValue(ShowShadowProperty, value); }
        }

        /// <summary>
        /// This checks VisualElement.BackgroundColorProperty, the background property every
        /// VisualElement carries, not a SimpleButton-specific one as the getters below do; setting
        /// BackgroundColor on the button therefore overrides the theme background.
        /// </summary>
        public Color ActualBackgroundColor => OwnerButton.IsSet(VisualElement.BackgroundColorProperty) ? OwnerButton.BackgroundColor : BackgroundColor;
        /// <summary>
        /// The disabled and pressed variants resolve on their own: setting only the button's
        /// TextColor leaves ActualPressedTextColor and ActualDisabledTextColor on their style
        /// values.
        /// </summary>
        public Color ActualDisabledBackgroundColor => OwnerButton.IsSet(SimpleButton.DisabledBackgroundColorProperty) ? OwnerButton.DisabledBackgroundColor : DisabledBackgroundColor;
        /// <summary>
        /// Example: with style TextColor black and the button's TextColor never set, black is
        /// returned; once the button's TextColor is set to white, every read returns white whatever
        /// the style holds.
        /// </summary>
        public Color ActualTextColor => OwnerButton.IsSet(SimpleButton.TextColorProperty) ? OwnerButton.TextColor : TextColor;
        public Color ActualPressedTextColor => OwnerButton.IsSet(SimpleButton.PressedTextColorProperty) ? OwnerButton.PressedTextColor : PressedTextColor;
        public Color ActualDisabledTextColor => OwnerButton.IsSet(SimpleButton.DisabledTextColorProperty) ? OwnerButton.DisabledTextColor : DisabledTextColor;
        public Color ActualBorderColor => OwnerButton.IsSet(SimpleButton.BorderColorProperty) ? OwnerButton.BorderColor : BorderColor;
        public Color ActualPressedBorderColor => OwnerButton.IsSet(SimpleButton.PressedBorderColorProperty) ? OwnerButton.PressedBorderColor : PressedBorderColor;
        public Color ActualDisabledBorderColor => OwnerButton.IsSet(SimpleButton.DisabledBorderColorProperty) ? OwnerButton.DisabledBorderColor : DisabledBorderColor;
        public CornerRadius ActualCornerRadius => OwnerButton.IsSet(SimpleButton.CornerRadiusProperty) ? OwnerButton.CornerRadius : CornerRadius;
        public double ActualBorderThickness => OwnerButton.IsSet(SimpleButton.BorderThicknessProperty) ? OwnerButton.BorderThickness : BorderThickness;
        public Thickness ActualPadding => OwnerButton.IsSet(SimpleButton.PaddingProperty) ? OwnerButton.Padding : Padding;
        public double ActualIconIndent => OwnerButton.IsSet(SimpleButton.IconIndentProperty) ? OwnerButton.IconIndent : IconIndent;
        public Color ActualIconColor => OwnerButton.IsSet(SimpleButton.IconColorProperty) ? OwnerButton.IconColor : IconColor;
        /// <summary>
        /// The same owner-first choice applies to the string and bool values, so a font family or
        /// shadow flag set on the button wins over the style.
        /// </summary>
        public string ActualFontFamily => OwnerButton.IsSet(SimpleButton.FontFamilyProperty) ? OwnerButton.FontFamily : FontFamily;
        public double ActualFontSize => OwnerButton.IsSet(SimpleButton.FontSizeProperty) ? OwnerButton.FontSize : FontSize;
        public bool ActualShowShadow => OwnerButton.IsSet(SimpleButton.ShowShadowProperty) ? OwnerButton.ShowShadow : ShowShadow;

        /// <summary>
        /// Private owner set once in the constructor; every Actual* getter reads IsSet and values
        /// from it.
        /// </summary>
        SimpleButton OwnerButton { get; }
    }
}
