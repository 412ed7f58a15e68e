/*
 * A check box view with an optional label, whose checked state is a nullable bool, so null is a
 * valid third state. Every bindable property is declared through one shared registrar, and
 * IsChecked binds two-way and raises CheckedChanged when it changes. Each of the three image
 * properties subscribes to its image source's PropertyChanged and forwards it as
 * IconPropertyChanged, tagged with which icon changed. Image sources also receive this view's
 * BindingContext, so bindings inside them resolve against the same data as the view.
 */
using System;
using System.ComponentModel;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public class CheckEdit : View {
        /// <summary>
        /// One registrar serves all properties; each Create lambda names the CLR property that the
        /// BindableProperty backs.
        /// </summary>
        static readonly BindableRegistrar<CheckEdit> builder = BindableRegistrar.New<CheckEdit>();

        /// <summary>
        /// Two-way by default, so a change made on the control writes back to a bound source; the
        /// change hook leads to CheckedChanged through OnCheckedPropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = builder
            .Create<bool?>(e => e.IsChecked)
            .WithDefaultValue(false)
            .WithDefaultBinding(BindingMode.TwoWay)
            .WhenChanged(e => e.OnCheckedPropertyChanged())
            .AsProperty();

        public static readonly BindableProperty LabelProperty = builder
            .Create<string>(e => e.Label)
            .AsProperty();

        public static readonly BindableProperty AllowIndeterminateInputProperty = builder
            .Create<bool>(e => e.AllowIndeterminateInput)
            .AsProperty();

        public static readonly BindableProperty CheckBoxPositionProperty = builder
            .Create<CheckBoxPosition>(e => e.CheckBoxPosition)
            .WithDefaultValue(CheckBoxPosition.Start)
            .AsProperty();

        public static readonly BindableProperty CheckBoxAlignmentProperty = builder
            .Create<TextAlignment>(e => e.CheckBoxAlignment)
            .WithDefaultValue(TextAlignment.Center)
            .AsProperty();

        public static readonly BindableProperty LabelHorizontalAlignmentProperty = builder
            .Create<TextAlignment>(e => e.LabelHorizontalAlignment)
            .WithDefaultValue(TextAlignment.Start)
            .AsProperty();

        public static readonly BindableProperty LabelVerticalAlignmentProperty = builder
            .Create<TextAlignment>(e => e.LabelVerticalAlignment)
            .WithDefaultValue(TextAlignment.Center)
            .AsProperty();

        public static readonly BindableProperty CheckBoxIndentProperty = builder
            .Create<double>(e => e.CheckBoxIndent)
            .AsProperty();

        /// <summary>
        /// The change hook receives both the old and the new source, so OnIconChanged can move the
        /// PropertyChanged subscription from one to the other; the unchecked and indeterminate
        /// images follow the same pattern.
        /// </summary>
        public static readonly BindableProperty CheckedCheckBoxImageProperty = builder
            .Create<ImageSource>(e => e.CheckedCheckBoxImage)
            .WithDefaultValue((ImageSource)null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnCheckedIconPropertyChanged))
            .AsProperty();

        public static readonly BindableProperty UncheckedCheckBoxImageProperty = builder
            .Create<ImageSource>(e => e.UncheckedCheckBoxImage)
            .WithDefaultValue((ImageSource)null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnUncheckedIconPropertyChanged))
            .AsProperty();

        public static readonly BindableProperty IndeterminateCheckBoxImageProperty = builder
            .Create<ImageSource>(e => e.IndeterminateCheckBoxImage)
            .WithDefaultValue((ImageSource)null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnIndeterminateIconPropertyChanged))
            .AsProperty();

        public static readonly BindableProperty CheckBoxColorProperty = builder
            .Create<Color>(e => e.CheckBoxColor)
            .AsProperty();

        public static readonly BindableProperty CheckedCheckBoxColorProperty = builder
            .Create<Color>(e => e.CheckedCheckBoxColor)
            .AsProperty();

        public static readonly BindableProperty DisabledCheckBoxColorProperty = builder
            .Create<Color>(e => e.DisabledCheckBoxColor)
            .AsProperty();

        public static readonly BindableProperty DisabledCheckedCheckBoxColorProperty = builder
            .Create<Color>(e => e.DisabledCheckedCheckBoxColor)
            .AsProperty();

        public static readonly BindableProperty LabelColorProperty = builder
            .Create<Color>(e => e.LabelColor)
            .AsProperty();

        public static readonly BindableProperty DisabledLabelColorProperty = builder
            .Create<Color>(e => e.DisabledLabelColor)
            .AsProperty();

        public static readonly BindableProperty LabelFontAttributesProperty = builder
            .Create<FontAttributes>(e => e.LabelFontAttributes)
            .AsProperty();

        public static readonly BindableProperty LabelFontFamilyProperty = builder
            .Create<string>(e => e.LabelFontFamily)
            .AsProperty();

        public static readonly BindableProperty LabelFontSizeProperty = builder
            .Create<double>(e => e.LabelFontSize)
            .AsProperty();

        public static readonly BindableProperty LabelTextDecorationsProperty = builder
            .Create<TextDecorations>(e => e.LabelTextDecorations)
            .AsProperty();

        /// <summary>
        /// The shared core theme is loaded before the default style object is built for this
        /// instance.
        /// </summary>
        public CheckEdit() {
            ThemeLoader<StylesCore>.Instance.LoadTheme();
            DefaultThemeStyle = new CheckEditStyle(this);
        }

        /// <summary>
        /// Null is accepted as well as true and false, and each change goes through the property's
        /// change hook.
        /// </summary>
        public bool? IsChecked {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set {
                SetValue(IsCheckedProperty, value);
            }
        }
        public string Label {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }
        public bool AllowIndeterminateInput {
            get { return (bool)GetValue(AllowIndeterminateInputProperty); }
            set { SetValue(AllowIndeterminateInputProperty, value); }
        }
        public CheckBoxPosition CheckBoxPosition {
            get { return (CheckBoxPosition)GetValue(CheckBoxPositionProperty); }
            set { SetValue(CheckBoxPositionProperty, value); }
        }
        public TextAlignment CheckBoxAlignment {
            get { return (TextAlignment)GetValue(CheckBoxAlignmentProperty); }
            set { SetValue(CheckBoxAlignmentProperty, value); }
        }
        public TextAlignment LabelHorizontalAlignment {
            get { return (TextAlignment)GetValue(LabelHorizontalAlignmentProperty); }
            set { SetValue(LabelHorizontalAlignmentProperty, value); }
        }
        public TextAlignment LabelVerticalAlignment {
            get { return (TextAlignment)GetValue(LabelVerticalAlignmentProperty); }
            set { SetValue(LabelVerticalAlignmentProperty, value); }
        }
        public double CheckBoxIndent {
            get { return (double)GetValue(CheckBoxIndentProperty); }
            set { SetValue(CheckBoxIndentProperty, value); }
        }
        public ImageSource CheckedCheckBoxImage {
            get { return (ImageSource)GetValue(CheckedCheckBoxImageProperty); }
            set { SetValue(CheckedCheckBoxImageProperty, value); }
        }
        public ImageSource UncheckedCheckBoxImage {
            get { return (ImageSource)GetValue(UncheckedCheckBoxImageProperty); }
            set { SetValue(UncheckedCheckBoxImageProperty, value); }
        }
        public ImageSource IndeterminateCheckBoxImage {
            get { return (ImageSource)GetValue(IndeterminateCheckBoxImageProperty); }
            set { SetValue(IndeterminateCheckBoxImageProperty, value); }
        }
        public Color CheckBoxColor {
            get { return (Color)GetValue(CheckBoxColorProperty); }
            set { SetValue(CheckBoxColorProperty, value); }
        }
        public Color CheckedCheckBoxColor {
            get { return (Color)GetValue(CheckedCheckBoxColorProperty); }
            set { SetValue(CheckedCheckBoxColorProperty, value); }
        }
        public Color DisabledCheckBoxColor {
            get { return (Color)GetValue(DisabledCheckBoxColorProperty); }
            set { SetValue(DisabledCheckBoxColorProperty, value); }
        }
        public Color DisabledCheckedCheckBoxColor {
            get { return (Color)GetValue(DisabledCheckedCheckBoxColorProperty); }
            set { SetValue(DisabledCheckedCheckBoxColorProperty, value); }
        }
        public Color LabelColor {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        public Color DisabledLabelColor {
            get { return (Color)GetValue(DisabledLabelColorProperty); }
            set { SetValue(DisabledLabelColorProperty, value); }
        }
        public FontAttributes LabelFontAttributes {
            get { return (FontAttributes)GetValue(LabelFontAttributesProperty); }
            set { SetValue(LabelFontAttributesProperty, value); }
        }
        public string LabelFontFamily {
            get { return (string)GetValue(LabelFontFamilyProperty); }
            set { SetValue(LabelFontFamilyProperty, value); }
        }
        /// <summary>
        /// FontSizeConverter lets XAML give a named size such as "Small" as well as a number.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize {
            get { return (double)GetValue(LabelFontSizeProperty); }
            set { SetValue(LabelFontSizeProperty, value); }
        }
        public TextDecorations LabelTextDecorations {
            get { return (TextDecorations)GetValue(LabelTextDecorationsProperty); }
            set { SetValue(LabelTextDecorationsProperty, value); }
        }
        /// <summary>
        /// Created once in the constructor and kept for the life of the control.
        /// </summary>
        internal CheckEditStyle DefaultThemeStyle { get; }

        /// <summary>
        /// Raised from the IsChecked change hook, whether the value came from code, a binding or
        /// the control itself; handlers read IsChecked to get the new state.
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// Forwards property changes inside the three image sources so other code can react without
        /// subscribing to each source itself.
        /// </summary>
        internal event EventHandler<CheckEditIconPropertyChangedEventArgs> IconPropertyChanged;

        /// <summary>
        /// Image sources are property values, not children of the view, so the new context has to
        /// be pushed to each of them here and in OnIconChanged; null images are skipped by
        /// SetInheritedContext.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            SetInheritedContext(CheckedCheckBoxImage);
            SetInheritedContext(UncheckedCheckBoxImage);
            SetInheritedContext(IndeterminateCheckBoxImage);
        }
        /// <summary>
        /// Detaching from the old source stops a replaced image from still raising events for this
        /// view. For example, when image A is replaced by B, A loses the handler while B gains it
        /// and takes the current BindingContext. A null new source only drops the old subscription.
        /// </summary>
        protected void OnIconChanged(ImageSource oldSource, ImageSource newSource, PropertyChangedEventHandler propertyChangedHandler) {
            if(oldSource != null)
                oldSource.PropertyChanged -= propertyChangedHandler;
            if(newSource != null) {
                newSource.PropertyChanged += propertyChangedHandler;
                SetInheritedContext(newSource);
            }
        }
        /// <summary>
        /// Null is ignored, so unset image properties cost nothing here.
        /// </summary>
        protected void SetInheritedContext(BindableObject bindableObject) {
            if(bindableObject != null)
                BindableObject.SetInheritedBindingContext(bindableObject, BindingContext);
        }
        /// <summary>
        /// Does nothing when no one listens.
        /// </summary>
        internal void RaiseIconSourcePropertyChanged(CheckEditIconType iconType, string propertyName) {
            if(IconPropertyChanged != null)
                IconPropertyChanged(this, new CheckEditIconPropertyChangedEventArgs(iconType, propertyName));
        }
        /// <summary>
        /// Tags the forwarded name with the icon it came from, so a change of "File" on the checked
        /// image arrives as Checked plus "File".
        /// </summary>
        void OnCheckedIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconSourcePropertyChanged(CheckEditIconType.Checked, e.PropertyName);
        }
        /// <summary>
        /// Sends EventArgs.Empty, so the new value has to be read from IsChecked.
        /// </summary>
        void RaiseCheckedChanged() {
            if(CheckedChanged != null) {
                CheckedChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Same forwarding as the checked image, tagged Unchecked.
        /// </summary>
        void OnUncheckedIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconSourcePropertyChanged(CheckEditIconType.Unchecked, e.PropertyName);
        }
        /// <summary>
        /// Same forwarding as the checked image, tagged Indeterminate.
        /// </summary>
        void OnIndeterminateIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconSourcePropertyChanged(CheckEditIconType.Indeterminate, e.PropertyName);
        }
        void OnCheckedPropertyChanged() {
            RaiseCheckedChanged();
        }
    }

    /// <summary>
    /// Carries which icon's image source changed and the name of the property that changed on it.
    /// </summary>
    class CheckEditIconPropertyChangedEventArgs : EventArgs {
        public CheckEditIconType IconType { get; }
        public string PropertyName { get; }
        public CheckEditIconPropertyChangedEventArgs(CheckEditIconType iconType, string propertyName) {
            IconType = iconType;
            PropertyName = propertyName;
        }
    }
}
