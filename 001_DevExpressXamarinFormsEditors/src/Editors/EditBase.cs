/*
 * Serves as the shared base for editor views. It declares the bindable text, layout, color, icon
 * and command properties, and passes user actions between the platform side and app code through
 * the explicitly implemented IEditController. Clicks on the start, end, error and clear icons
 * arrive through the Send methods, which raise the matching event and then run the matching
 * command; Completed and ReturnCommand follow the same order. Adding or removing an icon click
 * handler raises IconClickedHandlerChanged so a listener can re-read the Has...IconClickedHandler
 * flags. Each icon's ImageSource is watched for PropertyChanged, and its changes reach listeners
 * as IconPropertyChanged tagged with the icon type; icon sources are also given the editor's
 * binding context.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// Derived editors must implement CreateDefaultThemeStyle; everything else here is shared
    /// plumbing they inherit, including the explicit IEditController members that a platform-side
    /// controller uses to query handlers and report clicks, taps and completion.
    /// </summary>
    public abstract class EditBase : View, IEditController {
        /// <summary>
        /// Typed property builder for this class, used for ReturnType, the four icon sources (which
        /// need change callbacks) and the color properties; the remaining properties are declared
        /// through BindingUtils instead.
        /// </summary>
        static readonly BindableRegistrar<EditBase> registrar = BindableRegistrar.New<EditBase>();
        /// <summary>
        /// The key stays internal, so only this assembly can write DisplayText; the public
        /// DisplayText property below has a getter only.
        /// </summary>
        internal static readonly BindablePropertyKey DisplayTextPropertyKey = BindingUtils.Instance.CreateBindablePropertyReadOnly((EditBase t) => t.DisplayText, null);
        /// <summary>
        /// Public read-only handle for reading and binding; because the property is read-only, a
        /// SetValue call that passes this property rather than the key throws
        /// InvalidOperationException.
        /// </summary>
        public static readonly BindableProperty DisplayTextProperty = DisplayTextPropertyKey.BindableProperty;
        public static readonly BindableProperty AllowAnimationProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.AllowAnimation, true);
        public static readonly BindableProperty HasErrorProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.HasError, false);
        public static readonly BindableProperty IsLabelFloatingProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IsLabelFloating, true);
        public static readonly BindableProperty IsStartIconVisibleProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IsStartIconVisible, true);
        public static readonly BindableProperty IsEndIconVisibleProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IsEndIconVisible, true);
        public static readonly BindableProperty IsErrorIconVisibleProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IsErrorIconVisible, true);
        public static readonly BindableProperty ClearIconVisibilityProperty = BindingUtils.Instance.CreateBindableProperty((TextEditBase t) => t.ClearIconVisibility, IconVisibility.Auto);
        /// <summary>
        /// ReturnType defaults to Done when nothing else is set.
        /// </summary>
        public static readonly BindableProperty ReturnTypeProperty = registrar.Create<ReturnType>(it => it.ReturnType).WithDefaultValue(ReturnType.Done).AsProperty();
        public static readonly BindableProperty LabelTextProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.LabelText, null);
        public static readonly BindableProperty PlaceholderTextProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.PlaceholderText, null);
        public static readonly BindableProperty HelpTextProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.HelpText, null);
        public static readonly BindableProperty ErrorTextProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ErrorText, null);
        /// <summary>
        /// On every change the callback moves the PropertyChanged subscription from the old source
        /// to the new one through OnIconChanged, passing the start-specific handler so edits inside
        /// the ImageSource are reported with IconType.Start.
        /// </summary>
        public static readonly BindableProperty StartIconProperty = registrar.Create<ImageSource>(t => t.StartIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnStartIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// Same wiring as StartIcon, but changes inside the source are reported with
        /// IconType.Error.
        /// </summary>
        public static readonly BindableProperty ErrorIconProperty = registrar.Create<ImageSource>(t => t.ErrorIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnErrorIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// Same wiring as StartIcon, reported with IconType.End.
        /// </summary>
        public static readonly BindableProperty EndIconProperty = registrar.Create<ImageSource>(t => t.EndIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnEndIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// Same wiring as StartIcon, reported with IconType.Clear.
        /// </summary>
        public static readonly BindableProperty ClearIconProperty = registrar.Create<ImageSource>(t => t.ClearIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnClearIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// BoxHeight, BoxMinHeight and BoxMinWidth all default to -1 rather than 0.
        /// </summary>
        public static readonly BindableProperty BoxHeightProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BoxHeight, -1.0);
        public static readonly BindableProperty BoxMinHeightProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BoxMinHeight, -1.0);
        public static readonly BindableProperty BoxMinWidthProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BoxMinWidth, -1.0);
        /// <summary>
        /// BoxPadding defaults to a Thickness whose four sides are all NaN, not to zero padding.
        /// </summary>
        public static readonly BindableProperty BoxPaddingProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BoxPadding, new Thickness(double.NaN));
        public static readonly BindableProperty IconIndentProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IconIndent, 0.0);
        public static readonly BindableProperty IconSpacingProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IconSpacing, 0.0);
        public static readonly BindableProperty BottomTextTopIndentProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BottomTextTopIndent, 0.0);
        public static readonly BindableProperty IconVerticalAlignmentProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.IconVerticalAlignment, LayoutAlignment.Center);
        /// <summary>
        /// Nullable, so null, the default, is kept apart from every real TextAlignment value.
        /// </summary>
        public static readonly BindableProperty TextHorizontalAlignmentProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.TextHorizontalAlignment, null);
        public static readonly BindableProperty ReserveBottomTextLineProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ReserveBottomTextLine, false);
        /// <summary>
        /// Read-only like DisplayText: outside code can read and bind BoxMargin, but only code
        /// holding this internal key can set it, through the internal setter further down.
        /// </summary>
        internal static readonly BindablePropertyKey BoxMarginPropertyKey = BindingUtils.Instance.CreateBindablePropertyReadOnly((EditBase t) => t.BoxMargin, default(Thickness));
        public static readonly BindableProperty BoxMarginProperty = BoxMarginPropertyKey.BindableProperty;
        public static readonly BindableProperty BoxModeProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BoxMode, BoxMode.Outlined);
        public static readonly BindableProperty CornerModeProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.CornerMode, CornerMode.Round);
        public static readonly BindableProperty TextFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.TextFontAttributes, FontAttributes.None);
        public static readonly BindableProperty BottomTextFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BottomTextFontAttributes, FontAttributes.None);
        public static readonly BindableProperty TextFontSizeProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.TextFontSize, 0.0);
        public static readonly BindableProperty BottomTextFontSizeProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BottomTextFontSize, 0.0);
        public static readonly BindableProperty LabelFontSizeProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.LabelFontSize, 0.0);
        public static readonly BindableProperty TextFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.TextFontFamily, null);
        public static readonly BindableProperty BottomTextFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BottomTextFontFamily, null);
        public static readonly BindableProperty CornerRadiusProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.CornerRadius, default(CornerRadius));
        /// <summary>
        /// Every color property from here on defaults to a Color built from NaN rather than to a
        /// concrete color.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = registrar.Create<Color>(t => t.TextColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty LabelColorProperty = registrar.Create<Color>(t => t.LabelColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty PlaceholderColorProperty = registrar.Create<Color>(t => t.PlaceholderColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty HelpTextColorProperty = registrar.Create<Color>(t => t.HelpTextColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty BorderColorProperty = registrar.Create<Color>(t => t.BorderColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty ErrorColorProperty = registrar.Create<Color>(t => t.ErrorColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty IconColorProperty = registrar.Create<Color>(t => t.IconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty ErrorIconColorProperty = registrar.Create<Color>(t => t.ErrorIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty ClearIconColorProperty = registrar.Create<Color>(t => t.ClearIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty StartIconColorProperty = registrar.Create<Color>(t => t.StartIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty EndIconColorProperty = registrar.Create<Color>(t => t.EndIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty FocusedLabelColorProperty = registrar.Create<Color>(t => t.FocusedLabelColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty FocusedBorderColorProperty = registrar.Create<Color>(t => t.FocusedBorderColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledIconColorProperty = registrar.Create<Color>(t => t.DisabledIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledBackgroundColorProperty = registrar.Create<Color>(t => t.DisabledBackgroundColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty = registrar.Create<Color>(t => t.DisabledTextColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledLabelColorProperty = registrar.Create<Color>(t => t.DisabledLabelColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledHelpTextColorProperty = registrar.Create<Color>(t => t.DisabledHelpTextColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty DisabledBorderColorProperty = registrar.Create<Color>(t => t.DisabledBorderColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        /// <summary>
        /// Default border thickness is 1, while the focused and disabled thicknesses below default
        /// to 2.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.BorderThickness, 1.0);
        public static readonly BindableProperty FocusedBorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.FocusedBorderThickness, 2.0);
        public static readonly BindableProperty DisabledBorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.DisabledBorderThickness, 2.0);
        /// <summary>
        /// Each command is paired with a parameter property; ExecuteCommand passes that parameter
        /// to both CanExecute and Execute.
        /// </summary>
        public static readonly BindableProperty ReturnCommandProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ReturnCommand, null);
        public static readonly BindableProperty ReturnCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ReturnCommandParameter, null);
        public static readonly BindableProperty StartIconCommandProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.StartIconCommand, null);
        public static readonly BindableProperty StartIconCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.StartIconCommandParameter, null);
        public static readonly BindableProperty EndIconCommandProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.EndIconCommand, null);
        public static readonly BindableProperty EndIconCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.EndIconCommandParameter, null);
        public static readonly BindableProperty ErrorIconCommandProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ErrorIconCommand, null);
        public static readonly BindableProperty ErrorIconCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ErrorIconCommandParameter, null);
        public static readonly BindableProperty ClearIconCommandProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ClearIconCommand, null);
        public static readonly BindableProperty ClearIconCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((EditBase t) => t.ClearIconCommandParameter, null);
        public bool AllowAnimation {
            get { return (bool)GetValue(AllowAnimationProperty); }
            set { SetValue(AllowAnimationProperty, value); }
        }
        public bool HasError {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }
        public bool IsLabelFloating {
            get { return (bool)GetValue(IsLabelFloatingProperty); }
            set { SetValue(IsLabelFloatingProperty, value); }
        }
        public bool IsStartIconVisible {
            get { return (bool)GetValue(IsStartIconVisibleProperty); }
            set { SetValue(IsStartIconVisibleProperty, value); }
        }
        public bool IsEndIconVisible {
            get { return (bool)GetValue(IsEndIconVisibleProperty); }
            set { SetValue(IsEndIconVisibleProperty, value); }
        }
        public bool IsErrorIconVisible {
            get { return (bool)GetValue(IsErrorIconVisibleProperty); }
            set { SetValue(IsErrorIconVisibleProperty, value); }
        }
        public IconVisibility ClearIconVisibility {
            get { return (IconVisibility)GetValue(ClearIconVisibilityProperty); }
            set { SetValue(ClearIconVisibilityProperty, value); }
        }
        public Xamarin.Forms.ReturnType ReturnType {
            get { return (Xamarin.Forms.ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }
        /// <summary>
        /// Getter only; the value is written inside this assembly through DisplayTextPropertyKey.
        /// </summary>
        public string DisplayText {
            get { return (string)GetValue(DisplayTextProperty); }
        }
        public string LabelText {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }
        public string PlaceholderText {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }
        public string HelpText {
            get { return (string)GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }
        public string ErrorText {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }
        public ImageSource StartIcon {
            get { return (ImageSource)GetValue(StartIconProperty); }
            set { SetValue(StartIconProperty, value); }
        }
        public ImageSource EndIcon {
            get { return (ImageSource)GetValue(EndIconProperty); }
            set { SetValue(EndIconProperty, value); }
        }
        public ImageSource ErrorIcon {
            get { return (ImageSource)GetValue(ErrorIconProperty); }
            set { SetValue(ErrorIconProperty, value); }
        }
        public ImageSource ClearIcon {
            get { return (ImageSource)GetValue(ClearIconProperty); }
            set { SetValue(ClearIconProperty, value); }
        }
        public double BoxMinHeight {
            get { return (double)GetValue(BoxMinHeightProperty); }
            set { SetValue(BoxMinHeightProperty, value); }
        }
        public double BoxMinWidth {
            get { return (double)GetValue(BoxMinWidthProperty); }
            set { SetValue(BoxMinWidthProperty, value); }
        }
        public double BoxHeight {
            get { return (double)GetValue(BoxHeightProperty); }
            set { SetValue(BoxHeightProperty, value); }
        }
        public Thickness BoxPadding {
            get { return (Thickness)GetValue(BoxPaddingProperty); }
            set { SetValue(BoxPaddingProperty, value); }
        }
        public Thickness BoxMargin {
            // Reads through the key's BindableProperty, which is the same object as
            // BoxMarginProperty.
            get { return (Thickness)GetValue(BoxMarginPropertyKey.BindableProperty); }
            // Writing goes through the key, since a plain SetValue on the read-only property would
            // throw.
            internal set { SetValue(BoxMarginPropertyKey, value); }
        }
        public double IconIndent {
            get { return (double)GetValue(IconIndentProperty); }
            set { SetValue(IconIndentProperty, value); }
        }
        public double IconSpacing {
            get { return (double)GetValue(IconSpacingProperty); }
            set { SetValue(IconSpacingProperty, value); }
        }
        public double BottomTextTopIndent {
            get { return (double)GetValue(BottomTextTopIndentProperty); }
            set { SetValue(BottomTextTopIndentProperty, value); }
        }
        public LayoutAlignment IconVerticalAlignment {
            get { return (LayoutAlignment)GetValue(IconVerticalAlignmentProperty); }
            set { SetValue(IconVerticalAlignmentProperty, value); }
        }
        /// <summary>
        /// Casting to the nullable type lets the null default come back as null instead of failing
        /// the cast.
        /// </summary>
        public TextAlignment? TextHorizontalAlignment {
            get { return (TextAlignment?)GetValue(TextHorizontalAlignmentProperty); }
            set { SetValue(TextHorizontalAlignmentProperty, value); }
        }
        public bool ReserveBottomTextLine {
            get { return (bool)GetValue(ReserveBottomTextLineProperty); }
            set { SetValue(ReserveBottomTextLineProperty, value); }
        }
        public BoxMode BoxMode {
            get { return (BoxMode)GetValue(BoxModeProperty); }
            set { SetValue(BoxModeProperty, value); }
        }
        public CornerMode CornerMode {
            get { return (CornerMode)GetValue(CornerModeProperty); }
            set { SetValue(CornerModeProperty, value); }
        }
        public FontAttributes TextFontAttributes {
            get { return (FontAttributes)GetValue(TextFontAttributesProperty); }
            set { SetValue(TextFontAttributesProperty, value); }
        }
        public FontAttributes BottomTextFontAttributes {
            get { return (FontAttributes)GetValue(BottomTextFontAttributesProperty); }
            set { SetValue(BottomTextFontAttributesProperty, value); }
        }
        /// <summary>
        /// FontSizeConverter lets XAML supply a named size or a number as text; the same converter
        /// is applied to the other two font sizes.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double TextFontSize {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }
        [TypeConverter(typeof(FontSizeConverter))]
        public double BottomTextFontSize {
            get { return (double)GetValue(BottomTextFontSizeProperty); }
            set { SetValue(BottomTextFontSizeProperty, value); }
        }
        [TypeConverter(typeof(FontSizeConverter))]
        public double LabelFontSize {
            get { return (double)GetValue(LabelFontSizeProperty); }
            set { SetValue(LabelFontSizeProperty, value); }
        }
        public string TextFontFamily {
            get { return (string)GetValue(TextFontFamilyProperty); }
            set { SetValue(TextFontFamilyProperty, value); }
        }
        public string BottomTextFontFamily {
            get { return (string)GetValue(BottomTextFontFamilyProperty); }
            set { SetValue(BottomTextFontFamilyProperty, value); }
        }
        public CornerRadius CornerRadius {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        public Color TextColor {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        public Color LabelColor {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        public Color PlaceholderColor {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }
        public Color HelpTextColor {
            get { return (Color)GetValue(HelpTextColorProperty); }
            set { SetValue(HelpTextColorProperty, value); }
        }
        public Color BorderColor {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public Color IconColor {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }
        public Color ErrorColor {
            get { return (Color)GetValue(ErrorColorProperty); }
            set { SetValue(ErrorColorProperty, value); }
        }
        public Color ErrorIconColor {
            get { return (Color)GetValue(ErrorIconColorProperty); }
            set { SetValue(ErrorIconColorProperty, value); }
        }
        public Color ClearIconColor {
            get { return (Color)GetValue(ClearIconColorProperty); }
            set { SetValue(ClearIconColorProperty, value); }
        }
        public Color StartIconColor {
            get { return (Color)GetValue(StartIconColorProperty); }
            set { SetValue(StartIconColorProperty, value); }
        }
        public Color EndIconColor {
            get { return (Color)GetValue(EndIconColorProperty); }
            set { SetValue(EndIconColorProperty, value); }
        }
        public Color FocusedLabelColor {
            get { return (Color)GetValue(FocusedLabelColorProperty); }
            set { SetValue(FocusedLabelColorProperty, value); }
        }
        public Color FocusedBorderColor {
            get { return (Color)GetValue(FocusedBorderColorProperty); }
            set { SetValue(FocusedBorderColorProperty, value); }
        }
        public Color DisabledBackgroundColor {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }
        public Color DisabledTextColor {
            get { return (Color)GetValue(DisabledTextColorProperty); }
            set { SetValue(DisabledTextColorProperty, value); }
        }
        public Color DisabledLabelColor {
            get { return (Color)GetValue(DisabledLabelColorProperty); }
            set { SetValue(DisabledLabelColorProperty, value); }
        }
        public Color DisabledHelpTextColor {
            get { return (Color)GetValue(DisabledHelpTextColorProperty); }
            set { SetValue(DisabledHelpTextColorProperty, value); }
        }
        public Color DisabledBorderColor {
            get { return (Color)GetValue(DisabledBorderColorProperty); }
            set { SetValue(DisabledBorderColorProperty, value); }
        }
        public Color DisabledIconColor {
            get { return (Color)GetValue(DisabledIconColorProperty); }
            set { SetValue(DisabledIconColorProperty, value); }
        }
        public double BorderThickness {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }
        public double FocusedBorderThickness {
            get { return (double)GetValue(FocusedBorderThicknessProperty); }
            set { SetValue(FocusedBorderThicknessProperty, value); }
        }
        public double DisabledBorderThickness {
            get { return (double)GetValue(DisabledBorderThicknessProperty); }
            set { SetValue(DisabledBorderThicknessProperty, value); }
        }
        public ICommand ReturnCommand {
            get { return (ICommand)GetValue(ReturnCommandProperty); }
            set { SetValue(ReturnCommandProperty, value); }
        }
        public object ReturnCommandParameter {
            get { return GetValue(ReturnCommandParameterProperty); }
            set { SetValue(ReturnCommandParameterProperty, value); }
        }
        public ICommand StartIconCommand {
            get { return (ICommand)GetValue(StartIconCommandProperty); }
            set { SetValue(StartIconCommandProperty, value); }
        }
        public object StartIconCommandParameter {
            get { return GetValue(StartIconCommandParameterProperty); }
            set { SetValue(StartIconCommandParameterProperty, value); }
        }
        public ICommand EndIconCommand {
            get { return (ICommand)GetValue(EndIconCommandProperty); }
            set { SetValue(EndIconCommandProperty, value); }
        }
        public object EndIconCommandParameter {
            get { return GetValue(EndIconCommandParameterProperty); }
            set { SetValue(EndIconCommandParameterProperty, value); }
        }
        public ICommand ErrorIconCommand {
            get { return (ICommand)GetValue(ErrorIconCommandProperty); }
            set { SetValue(ErrorIconCommandProperty, value); }
        }
        public object ErrorIconCommandParameter {
            get { return GetValue(ErrorIconCommandParameterProperty); }
            set { SetValue(ErrorIconCommandParameterProperty, value); }
        }
        public ICommand ClearIconCommand {
            get { return (ICommand)GetValue(ClearIconCommandProperty); }
            set { SetValue(ClearIconCommandProperty, value); }
        }
        public object ClearIconCommandParameter {
            get { return GetValue(ClearIconCommandParameterProperty); }
            set { SetValue(ClearIconCommandParameterProperty, value); }
        }
        
        /// <summary>
        /// Assigned once in the constructor and read-only after that.
        /// </summary>
        internal EditBaseStyle DefaultThemeStyle { get; }
        
        /// <summary>
        /// Backing delegates for the custom event accessors below; holding them as fields lets the
        /// Has...IconClickedHandler checks test them for null and the Send methods invoke them
        /// directly.
        /// </summary>
        private EventHandler startIconClicked, endIconClicked, errorIconClicked;
        /// <summary>
        /// The clear icon uses HandledEventHandler so subscribers can report that they handled the
        /// click; SendClearIconClicked returns that flag.
        /// </summary>
        private HandledEventHandler clearIconClicked;

        /// <summary>
        /// Reachable only through an IEditController reference; add and remove just forward to the
        /// private event, which RaiseIconClickedHandlerChanged fires.
        /// </summary>
        event EventHandler<IconClickedEventArgs> IEditController.IconClickedHandlerChanged
        {
            add { iconsClickedHandlerChanged += value; }
            remove { iconsClickedHandlerChanged -= value; }
        }
        private event EventHandler<IconClickedEventArgs> iconsClickedHandlerChanged;

        /// <summary>
        /// Also IEditController-only; RaiseIconPropertyChanged fires it when a property changes on
        /// an icon's ImageSource.
        /// </summary>
        event EventHandler<IconPropertyChangedArgs> IEditController.IconPropertyChanged {
            add => iconPropertyChanged += value;
            remove => iconPropertyChanged -= value;
        }
        private event EventHandler<IconPropertyChangedArgs> iconPropertyChanged;

        /// <summary>
        /// The theme is loaded before the default style is created, since creating the style comes
        /// after loading in this constructor.
        /// </summary>
        protected EditBase() {
            ThemeLoader<StylesCore>.Instance.LoadTheme();
            // CreateDefaultThemeStyle is abstract and runs here, inside the base constructor,
            // before any derived constructor body; an override therefore cannot rely on fields
            // that the derived constructor assigns.
            DefaultThemeStyle = CreateDefaultThemeStyle();
        }

        protected abstract EditBaseStyle CreateDefaultThemeStyle();
        
        /// <summary>
        /// Both add and remove notify after updating the delegate, so a listener that re-reads
        /// HasStartIconClickedHandler sees the new state; for example, removing the only handler
        /// while StartIconCommand is null makes it false.
        /// </summary>
        public event EventHandler StartIconClicked
        {
            add
            {
                startIconClicked += value;
                RaiseIconClickedHandlerChanged(IconType.Start);
            }
            remove
            {
                startIconClicked -= value;
                // The notification fires even if the removed handler was never subscribed and the
                // delegate did not change.
                RaiseIconClickedHandlerChanged(IconType.Start);
            }
        }
        /// <summary>
        /// Same pattern as StartIconClicked, reported as IconType.End.
        /// </summary>
        public event EventHandler EndIconClicked {
            add {
                endIconClicked += value;
                RaiseIconClickedHandlerChanged(IconType.End);
            }
            remove {
                endIconClicked -= value;
                RaiseIconClickedHandlerChanged(IconType.End);
            }
        }
        /// <summary>
        /// Same pattern as StartIconClicked, reported as IconType.Error.
        /// </summary>
        public event EventHandler ErrorIconClicked {
            add {
                errorIconClicked += value;
                RaiseIconClickedHandlerChanged(IconType.Error);
            }
            remove {
                errorIconClicked -= value;
                RaiseIconClickedHandlerChanged(IconType.Error);
            }
        }
        /// <summary>
        /// Same pattern, reported as IconType.Clear; subscribers receive HandledEventArgs and may
        /// set Handled.
        /// </summary>
        public event HandledEventHandler ClearIconClicked {
            add {
                clearIconClicked += value;
                RaiseIconClickedHandlerChanged(IconType.Clear);
            }
            remove {
                clearIconClicked -= value;
                RaiseIconClickedHandlerChanged(IconType.Clear);
            }
        }
        /// <summary>
        /// Tells the controller side which icon's click subscription changed; with no listener
        /// attached, nothing happens.
        /// </summary>
        internal void RaiseIconClickedHandlerChanged(IconType iconType) {
            if (iconsClickedHandlerChanged != null)
                iconsClickedHandlerChanged(this, new IconClickedEventArgs(iconType));
        }

        /// <summary>
        /// Empty hook that derived editors may override; the base does nothing.
        /// </summary>
        internal virtual void FinishEdit() { }

        /// <summary>
        /// Tap, DoubleTap and LongPress are raised through the Raise methods below, whose return
        /// value reports whether any subscriber set Handled.
        /// </summary>
        public event HandledEventHandler Tap;
        public event HandledEventHandler DoubleTap;
        public event HandledEventHandler LongPress;
        /// <summary>
        /// Raised by SendCompleted just before ReturnCommand runs.
        /// </summary>
        public event EventHandler Completed;
        /// <summary>
        /// A fresh HandledEventArgs is created on each call, so Handled starts false; with no
        /// subscribers the method returns false. All subscribers share one args object, so the
        /// returned value is whatever the last writer of Handled left.
        /// </summary>
        internal bool RaiseTap() {
            var e = new HandledEventArgs();
            Tap?.Invoke(this, e);
            return e.Handled;
        }
        /// <summary>
        /// Same contract as RaiseTap, for DoubleTap.
        /// </summary>
        internal bool RaiseDoubleTap() {
            var e = new HandledEventArgs();
            DoubleTap?.Invoke(this, e);
            return e.Handled;
        }
        /// <summary>
        /// Same contract as RaiseTap, for LongPress.
        /// </summary>
        internal bool RaiseLongPress() {
            var e = new HandledEventArgs();
            LongPress?.Invoke(this, e);
            return e.Handled;
        }
        /// <summary>
        /// Called by the four icon source handlers below; it forwards the changed property name
        /// together with which icon it came from.
        /// </summary>
        internal void RaiseIconPropertyChanged(IconType iconType, string propertyName) {
            if (iconPropertyChanged != null)
                iconPropertyChanged(this, new IconPropertyChangedArgs(iconType, propertyName));
        }
        /// <summary>
        /// The base call runs first so this view's BindingContext is already updated before it is
        /// copied onto the icon sources.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // ImageSource objects are bindable but are not children of this view, so without these
            // calls bindings set on an icon source would not see the editor's context.
            SetInheritedContext(StartIcon);
            SetInheritedContext(EndIcon);
            SetInheritedContext(ErrorIcon);
            SetInheritedContext(ClearIcon);
        }
        /// <summary>
        /// Null icons are skipped, so an editor with no start icon, for example, goes through this
        /// without error.
        /// </summary>
        protected void SetInheritedContext(BindableObject bindable) {
            if(bindable != null)
                BindableObject.SetInheritedBindingContext(bindable, BindingContext);
        }
        /// <summary>
        /// Called from the icon property change callbacks. The old source is unsubscribed first so
        /// a replaced ImageSource stops reporting changes for this editor. For example, StartIcon
        /// going from source A to B detaches the handler from A and attaches it to B; going from B
        /// to null only detaches from B.
        /// </summary>
        protected void OnIconChanged(ImageSource oldSource, ImageSource newSource, PropertyChangedEventHandler propertyChangedHandler) {
            if(oldSource != null)
                oldSource.PropertyChanged -= propertyChangedHandler;
            if(newSource != null) {
                newSource.PropertyChanged += propertyChangedHandler;
                // A newly assigned source gets the current binding context at once instead of
                // waiting for the next OnBindingContextChanged.
                SetInheritedContext(newSource);
            }
        }
        /// <summary>
        /// A null command, or one whose CanExecute returns false for this parameter, is skipped
        /// silently.
        /// </summary>
        protected void ExecuteCommand(ICommand command, object parameter) {
            if(command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
        /// <summary>
        /// Handler attached to the current StartIcon source by OnIconChanged; it tags the change as
        /// Start.
        /// </summary>
        void OnStartIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Start, e.PropertyName);
        }
        /// <summary>
        /// Attached to the current EndIcon source; tags changes as End.
        /// </summary>
        void OnEndIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.End, e.PropertyName);
        }
        /// <summary>
        /// Attached to the current ErrorIcon source; tags changes as Error.
        /// </summary>
        void OnErrorIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Error, e.PropertyName);
        }
        /// <summary>
        /// Attached to the current ClearIcon source; tags changes as Clear.
        /// </summary>
        void OnClearIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Clear, e.PropertyName);
        }
        /// <summary>
        /// A handler counts as present if the event has subscribers or a command is set; a set
        /// command counts even when its CanExecute would currently return false.
        /// </summary>
        bool IEditController.HasEndIconClickedHandler => endIconClicked != null || EndIconCommand != null;
        bool IEditController.HasStartIconClickedHandler => startIconClicked != null || StartIconCommand != null;
        bool IEditController.HasErrorIconClickedHandler => errorIconClicked != null || ErrorIconCommand != null;
        bool IEditController.HasClearIconClickedHandler => clearIconClicked != null || ClearIconCommand != null;
        /// <summary>
        /// The event is raised before the command runs, and the command runs whether or not any
        /// event subscriber exists.
        /// </summary>
        void IEditController.SendStartIconClicked() {
            startIconClicked?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(StartIconCommand, StartIconCommandParameter);
        }
        /// <summary>
        /// Same order as the start icon: event first, then EndIconCommand with its parameter.
        /// </summary>
        void IEditController.SendEndIconClicked() {
            endIconClicked?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(EndIconCommand, EndIconCommandParameter);
        }
        /// <summary>
        /// Same order: event first, then ErrorIconCommand with its parameter.
        /// </summary>
        void IEditController.SendErrorIconClicked() {
            errorIconClicked?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(ErrorIconCommand, ErrorIconCommandParameter);
        }
        /// <summary>
        /// Only event subscribers can set the returned flag; with none attached it returns false.
        /// </summary>
        bool IEditController.SendClearIconClicked() {
            var e = new HandledEventArgs();
            clearIconClicked?.Invoke(this, e);
            // The command runs even when a subscriber has set Handled, so marking the click
            // handled does not suppress ClearIconCommand.
            ExecuteCommand(ClearIconCommand, ClearIconCommandParameter);
            return e.Handled;
        }
        /// <summary>
        /// Raises Completed, then runs ReturnCommand with ReturnCommandParameter if its CanExecute
        /// allows it.
        /// </summary>
        void IEditController.SendCompleted() {
            Completed?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(ReturnCommand, ReturnCommandParameter);
        }
    }
}
