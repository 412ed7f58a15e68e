/*
 * Defines a numeric up-down editor whose state lives in Xamarin.Forms bindable properties, while
 * stepping and range handling are delegated to a NumericEditManager. The constructor seeds the
 * manager from the current property values and then subscribes to its ValueChanged. When the
 * manager reports a change, the new number is written back into ValueProperty and then surfaced
 * through the ValueChanged event and ValueChangedCommand. Renderers reach the control through
 * INumericEditController. An up or down icon click first raises the public click event and runs
 * the icon command, and the manager steps the value by StepValue only if no handler marked the
 * click handled.
 */
namespace DevExpress.XamarinForms.Editors {
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using DevExpress.XamarinForms.Core;
    using DevExpress.XamarinForms.Core.Internal;
    using DevExpress.XamarinForms.Editors.Themes;
    using Xamarin.Forms;

    /// <summary>
    /// INumericEditController is implemented explicitly, so SendUpIconClicked and
    /// SendDownIconClicked are reachable only through that interface, not as public members of the
    /// editor.
    /// </summary>
    public class NumericEdit : EditBase, INumericEditController, Xamarin.Forms.IElementController {
        #region static
        /// <summary>
        /// Registrar instance used only by the UpIcon and DownIcon registrations, which also attach
        /// WhenChanged callbacks; the other properties go through the static Register entry point.
        /// </summary>
        static readonly BindableRegistrar<NumericEdit> builder = BindableRegistrar.New<NumericEdit>();
        /// <summary>
        /// Nullable with a null default, so a new editor starts without a number. TwoWay is the
        /// default binding mode, so a binding on Value receives the numbers that
        /// OnManagerValueChanged writes back.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableRegistrar<NumericEdit>.Register(x => x.Value)
            .WithDefaultValue(new decimal?())
            .WithDefaultBinding(BindingMode.TwoWay)
            .AsProperty();
        /// <summary>
        /// Together with MaxValue, defaults to the full decimal range, decimal.MinValue to
        /// decimal.MaxValue; both are copied into the manager by the constructor.
        /// </summary>
        public static readonly BindableProperty MinValueProperty = BindableRegistrar<NumericEdit>.Register(x => x.MinValue)
            .WithDefaultValue(decimal.MinValue)
            .AsProperty();
        public static readonly BindableProperty MaxValueProperty = BindableRegistrar<NumericEdit>.Register(x => x.MaxValue)
            .WithDefaultValue(decimal.MaxValue)
            .AsProperty();
        /// <summary>
        /// Defaults to one. It is read on each click and passed to the manager rather than stored
        /// in it.
        /// </summary>
        public static readonly BindableProperty StepValueProperty = BindableRegistrar<NumericEdit>.Register(x => x.StepValue)
            .WithDefaultValue(decimal.One)
            .AsProperty();
        /// <summary>
        /// Defaults to -1. Like StepValue, it is passed to IncreaseValue and DecreaseValue on every
        /// click instead of being copied into the manager.
        /// </summary>
        public static readonly BindableProperty MaxDecimalDigitCountProperty = BindableRegistrar<NumericEdit>.Register(x => x.MaxDecimalDigitCount)
            .WithDefaultValue(-1)
            .AsProperty();
        /// <summary>
        /// Defaults to true and is one of the values the constructor copies into the manager.
        /// </summary>
        public static readonly BindableProperty AllowLoopingProperty = BindableRegistrar<NumericEdit>.Register(x => x.AllowLooping)
            .WithDefaultValue(true)
            .AsProperty();
        /// <summary>
        /// Registered without WithDefaultValue, unlike most of the properties here.
        /// </summary>
        public static readonly BindableProperty SelectValueOnFocusProperty = BindableRegistrar<NumericEdit>.Register(x => x.SelectValueOnFocus)
            .AsProperty();
        public static readonly BindableProperty DisplayFormatProperty = BindableRegistrar<NumericEdit>.Register(t => t.DisplayFormat)
            .WithDefaultValue(string.Empty)
            .AsProperty();
        /// <summary>
        /// Defaults to false; the constructor copies it into the manager before Value is assigned
        /// there.
        /// </summary>
        public static readonly BindableProperty AllowNullValueProperty = BindableRegistrar<NumericEdit>.Register(t => t.AllowNullValue)
            .WithDefaultValue(false)
            .AsProperty();
        public static readonly BindableProperty UpDownIconAlignmentProperty = BindableRegistrar<NumericEdit>.Register(x => x.UpDownIconAlignment)
            .WithDefaultValue(UpDownIconAlignment.End)
            .AsProperty();
        /// <summary>
        /// On change, OnIconChanged receives the old and new sources plus OnUpIconPropertyChanged.
        /// That handler's signature matches a PropertyChanged handler, so changes inside the icon
        /// source can be reported as IncValue icon changes.
        /// </summary>
        public static readonly BindableProperty UpIconProperty = builder.Create(t => t.UpIcon)
            .WithDefaultValue(null as ImageSource)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnUpIconPropertyChanged))
            .AsProperty();
        /// <summary>
        /// Mirror of UpIcon, wired to OnDownIconPropertyChanged and therefore to the DecValue icon
        /// type.
        /// </summary>
        public static readonly BindableProperty DownIconProperty = builder.Create(t => t.DownIcon)
            .WithDefaultValue(null as ImageSource)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnDownIconPropertyChanged))
            .AsProperty();
        public static readonly BindableProperty IsUpDownIconVisibleProperty = BindableRegistrar<NumericEdit>.Register(t => t.IsUpDownIconVisible)
            .WithDefaultValue(false)
            .AsProperty();
        public static readonly BindableProperty DownIconColorProperty = BindableRegistrar<NumericEdit>.Register(t => t.DownIconColor)
            .WithDefaultValue(new Color(double.NaN))
            .AsProperty();
        public static readonly BindableProperty UpIconColorProperty = BindableRegistrar<NumericEdit>.Register(t => t.UpIconColor)
            .WithDefaultValue(new Color(double.NaN))
            .AsProperty();
        public static readonly BindableProperty IsReadOnlyProperty = BindableRegistrar<NumericEdit>.Register(t => t.IsReadOnly)
            .WithDefaultValue(false)
            .AsProperty();
        /// <summary>
        /// The command properties have no explicit default. The up, down and value-changed commands
        /// are each passed to ExecuteCommand after the matching event has been raised.
        /// </summary>
        public static readonly BindableProperty UpIconCommandProperty = BindableRegistrar<NumericEdit>.Register(t => t.UpIconCommand)
            .AsProperty();
        public static readonly BindableProperty UpIconCommandParameterProperty = BindableRegistrar<NumericEdit>.Register(t => t.UpIconCommandParameter)
            .AsProperty();
        public static readonly BindableProperty DownIconCommandProperty = BindableRegistrar<NumericEdit>.Register(t => t.DownIconCommand)
            .AsProperty();
        public static readonly BindableProperty DownIconCommandParameterProperty = BindableRegistrar<NumericEdit>.Register(t => t.DownIconCommandParameter)
            .AsProperty();
        public static readonly BindableProperty ValueChangedCommandProperty = BindableRegistrar<NumericEdit>.Register(t => t.ValueChangedCommand)
            .AsProperty();
        public static readonly BindableProperty ValueChangedCommandParameterProperty = BindableRegistrar<NumericEdit>.Register(t => t.ValueChangedCommandParameter)
            .AsProperty();
        /// <summary>
        /// The affix properties are created through BindingUtils rather than the registrar and
        /// default to OneWay binding.
        /// </summary>
        public static readonly BindableProperty SuffixProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, string>(
                                                                            t => t.Suffix,
                                                                            string.Empty,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty PrefixProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, string>(
                                                                            t => t.Prefix,
                                                                            string.Empty, 
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty AffixIndentProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, double>(
                                                                            t => t.AffixIndent,
                                                                            0d,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty AffixFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, FontAttributes>(
                                                                            t => t.AffixFontAttributes,
                                                                            FontAttributes.None,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty AffixFontSizeProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, double>(
                                                                            t => t.AffixFontSize,
                                                                            0d,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty AffixFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, string>(
                                                                            t => t.AffixFontFamily,
                                                                            (string)null,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty AffixColorProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, Color>(
                                                                            t => t.AffixColor,
                                                                            Color.Transparent,
                                                                            BindingMode.OneWay);
        public static readonly BindableProperty DisabledAffixColorProperty = BindingUtils.Instance.CreateBindableProperty<NumericEdit, Color>(
                                                                            t => t.DisabledAffixColor,
                                                                            Color.Transparent,
                                                                            BindingMode.OneWay);

        #endregion  

        /// <summary>
        /// Holds the numeric state and the stepping logic. Because it is readonly and created with
        /// the editor, the subscription made in the constructor stays on the same instance for the
        /// editor's lifetime.
        /// </summary>
        readonly NumericEditManager manager = new NumericEditManager();

        /// <summary>
        /// Copies the values the bindable properties hold at this point into the manager. StepValue
        /// and MaxDecimalDigitCount are not copied here; they are passed on each click instead.
        /// </summary>
        public NumericEdit() {
            this.manager.AllowNullValue = AllowNullValue;
            this.manager.AllowLooping = AllowLooping;
            this.manager.Value = Value;
            this.manager.MinValue = MinValue;
            this.manager.MaxValue = MaxValue;
            // Subscribed last, after the manager is seeded, so the assignments above cannot invoke
            // OnManagerValueChanged.
            this.manager.ValueChanged += OnManagerValueChanged;
        }
        public decimal? Value {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public decimal MinValue {
            get { return (decimal)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        public decimal MaxValue {
            get { return (decimal)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public decimal StepValue {
            get { return (decimal)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }
        public int MaxDecimalDigitCount {
            get { return (int)GetValue(MaxDecimalDigitCountProperty); }
            set { SetValue(MaxDecimalDigitCountProperty, value); }
        }
        public bool AllowLooping {
            get { return (bool)GetValue(AllowLoopingProperty); }
            set { SetValue(AllowLoopingProperty, value); }
        }
        public bool SelectValueOnFocus {
            get { return (bool)GetValue(SelectValueOnFocusProperty); }
            set { SetValue(SelectValueOnFocusProperty, value); }
        }
        public string DisplayFormat {
            get { return (string)GetValue(DisplayFormatProperty); }
            set { SetValue(DisplayFormatProperty, value); }
        }
        public bool AllowNullValue {
            get { return (bool)GetValue(AllowNullValueProperty); }
            set { SetValue(AllowNullValueProperty, value); }
        }
        public bool IsReadOnly {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        public string Suffix {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }
        public string Prefix {
            get { return (string)GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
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
        /// FontSizeConverter lets XAML supply this value as a named font size as well as a number.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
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
        public UpDownIconAlignment UpDownIconAlignment {
            get { return (UpDownIconAlignment)GetValue(UpDownIconAlignmentProperty); }
            set { SetValue(UpDownIconAlignmentProperty, value); }
        }
        public bool IsUpDownIconVisible {
            get { return (bool)GetValue(IsUpDownIconVisibleProperty); }
            set { SetValue(IsUpDownIconVisibleProperty, value); }
        }
        public ImageSource UpIcon {
            get { return (ImageSource)GetValue(UpIconProperty); }
            set { SetValue(UpIconProperty, value); }
        }
        public ImageSource DownIcon {
            get { return (ImageSource)GetValue(DownIconProperty); }
            set { SetValue(DownIconProperty, value); }
        }
        public Color DownIconColor {
            get { return (Color)GetValue(DownIconColorProperty); }
            set { SetValue(DownIconColorProperty, value); }
        }
        public Color UpIconColor {
            get { return (Color)GetValue(UpIconColorProperty); }
            set { SetValue(UpIconColorProperty, value); }
        }
        public ICommand UpIconCommand {
            get { return (ICommand)GetValue(UpIconCommandProperty); }
            set { SetValue(UpIconCommandProperty, value); }
        }
        public object UpIconCommandParameter {
            get { return GetValue(UpIconCommandParameterProperty); }
            set { SetValue(UpIconCommandParameterProperty, value); }
        }
        public ICommand DownIconCommand {
            get { return (ICommand)GetValue(DownIconCommandProperty); }
            set { SetValue(DownIconCommandProperty, value); }
        }
        public object DownIconCommandParameter {
            get { return GetValue(DownIconCommandParameterProperty); }
            set { SetValue(DownIconCommandParameterProperty, value); }
        }
        public ICommand ValueChangedCommand {
            get { return (ICommand)GetValue(ValueChangedCommandProperty); }
            set { SetValue(ValueChangedCommandProperty, value); }
        }
        public object ValueChangedCommandParameter {
            get { return GetValue(ValueChangedCommandParameterProperty); }
            set { SetValue(ValueChangedCommandParameterProperty, value); }
        }
        /// <summary>
        /// Cache for DefaultThemeStyle; it stays null until the getter first runs.
        /// </summary>
        NumericEditStyle defaultThemeStyle;
        /// <summary>
        /// On the first read, casts the base style to NumericEditStyle and stores it, so later
        /// reads skip the cast. CreateDefaultThemeStyle below is the override that produces a
        /// NumericEditStyle.
        /// </summary>
        internal NumericEditStyle DefaultThemeStyle { get => defaultThemeStyle ?? (defaultThemeStyle = (NumericEditStyle)base.DefaultThemeStyle); }
        /// <summary>
        /// Internal access to the manager for other editor code; the readonly field itself cannot
        /// be replaced.
        /// </summary>
        internal NumericEditManager Manager { get => manager; }
        /// <summary>
        /// Raised after ValueProperty already holds the manager's new value and before
        /// ValueChangedCommand runs.
        /// </summary>
        public event EventHandler ValueChanged;
        /// <summary>
        /// Handlers can set Handled to stop the default step; see SendUpIconClicked for the order
        /// of events.
        /// </summary>
        public event HandledEventHandler UpIconClicked;
        public event HandledEventHandler DownIconClicked;

        /// <summary>
        /// Runs the base update first, then calls SetInheritedContext for both icon sources. Either
        /// source may be null, since both default to null.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            SetInheritedContext(UpIcon);
            SetInheritedContext(DownIcon);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new NumericEditStyle(this);
        }
        /// <summary>
        /// Invoked by the manager's ValueChanged. Writes the manager's value into ValueProperty
        /// through SetValueFromRenderer, then notifies listeners, so handlers and the command see
        /// the updated Value.
        /// </summary>
        void OnManagerValueChanged(object sender, EventArgs e) {
            SetValueFromRenderer(ValueProperty, Manager.Value);
            // A fresh EventArgs is passed to listeners rather than the manager's e.
            ValueChanged?.Invoke(this, new EventArgs());
            ExecuteCommand(ValueChangedCommand, ValueChangedCommandParameter);
        }

        /// <summary>
        /// Forwards a property change inside the UpIcon source as an IncValue icon change, passing
        /// on only the property name.
        /// </summary>
        void OnUpIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.IncValue, e.PropertyName);
        }

        /// <summary>
        /// Forwards a property change inside the DownIcon source as a DecValue icon change.
        /// </summary>
        void OnDownIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.DecValue, e.PropertyName);
        }

        /// <summary>
        /// Order matters. UpIconClicked handlers run first, then UpIconCommand executes regardless
        /// of Handled, and only an unhandled click steps the value. Example: if a handler sets
        /// Handled to true, the command still runs, IncreaseValue is not called, and the method
        /// returns true.
        /// </summary>
        bool INumericEditController.SendUpIconClicked() {
            HandledEventArgs args = new HandledEventArgs();
            UpIconClicked?.Invoke(this, args);
            ExecuteCommand(UpIconCommand, UpIconCommandParameter);
            // Passes StepValue and MaxDecimalDigitCount as they are at the moment of the click, so
            // changing either one takes effect on the next click.
            if (!args.Handled) Manager.IncreaseValue(StepValue, MaxDecimalDigitCount);
            // The return value reports whether a handler took over the click, not whether the
            // value changed.
            return args.Handled;
        }
        /// <summary>
        /// Same sequence as SendUpIconClicked, using DownIconClicked, DownIconCommand and
        /// DecreaseValue.
        /// </summary>
        bool INumericEditController.SendDownIconClicked() {
            HandledEventArgs args = new HandledEventArgs();
            DownIconClicked?.Invoke(this, args);
            ExecuteCommand(DownIconCommand, DownIconCommandParameter);
            // A handled click skips DecreaseValue, but DownIconCommand has already run above.
            if (!args.Handled) Manager.DecreaseValue(StepValue, MaxDecimalDigitCount);
            return args.Handled;
        }
    }
}
