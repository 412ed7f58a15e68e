/*
 * A bindable button view whose look is set by text, icon, content, per-state colors, borders and
 * fonts, all registered through one BindableRegistrar. Input comes in through the
 * IButtonController methods. Press and release toggle the read-only IsPressed, which switches the
 * visual state to "Pressed". Click runs Command when CanExecute allows and then raises Clicked,
 * and all three methods do nothing while the button is disabled. A bound Command drives IsEnabled
 * through its CanExecuteChanged event. Content and Icon receive the button's binding context, and
 * Icon's own property changes are relayed through the internal IconPropertyChanged event.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Core.Native;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq.Expressions;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Editors.Themes;
using System;
using System.ComponentModel;

namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// In XAML, a child element written without a property tag is assigned to Content.
    /// </summary>
    [ContentProperty(nameof(SimpleButton.Content))]
    public class SimpleButton : View, IButtonController {
        /// <summary>
        /// Pressed and Released are raised only after IsPressed has been updated, so handlers
        /// already see the new state.
        /// </summary>
        public event EventHandler Pressed;
        public event EventHandler Released;
        /// <summary>
        /// Clicked is raised after any command execution, and also when there is no command or
        /// CanExecute returns false.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Relays PropertyChanged from the current Icon source with the same property name, but the
        /// button is the sender.
        /// </summary>
        internal event PropertyChangedEventHandler IconPropertyChanged;

        /// <summary>
        /// Registrar shared by every bindable property below; each one is built from a
        /// property-selector lambda, a default value and optional change callbacks.
        /// </summary>
        static readonly BindableRegistrar<SimpleButton> builder = BindableRegistrar.New<SimpleButton>();

        /// <summary>
        /// Read-only property: only the key can write it, and this class keeps the key behind a
        /// private setter. Every change runs ChangeVisualState.
        /// </summary>
        public static readonly BindablePropertyKey IsPressedPropertyKey = builder
            .Create(it => it.IsPressed).WithDefaultValue(false).WhenChanged((it) => it.OnIsPressedChanged()).AsReadOnlyProperty();
        public static readonly BindableProperty IsPressedProperty = IsPressedPropertyKey.BindableProperty;

        public static readonly BindableProperty TextProperty =
            builder.Create(it => it.Text).WithDefaultValue(null).AsProperty();

        /// <summary>
        /// The change callback gets both the old and new sources so the PropertyChanged
        /// subscription can move from one to the other.
        /// </summary>
        public static readonly BindableProperty IconProperty =
            builder.Create(it => it.Icon).WithDefaultValue(null).WhenChanged((e, o, n) => e.OnIconChanged(o, n)).AsProperty();

        public static readonly BindableProperty ContentProperty =
            builder.Create(it => it.Content).WithDefaultValue(null).WhenChanged((it) => it.OnContentChanged()).AsProperty();

        public static readonly BindableProperty CornerModeProperty =
            builder.Create(it => it.CornerMode)
                .WithDefaultValue(CornerMode.Round).AsProperty();
        public static readonly BindableProperty PressedBackgroundColorProperty =
            builder.Create(it => it.PressedBackgroundColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty DisabledBackgroundColorProperty =
            builder.Create(it => it.DisabledBackgroundColor).WithDefaultValue(Color.Default).AsProperty();

        public static readonly BindableProperty TextColorProperty =
            builder.Create(it => it.TextColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty PressedTextColorProperty =
            builder.Create(it => it.PressedTextColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty DisabledTextColorProperty =
            builder.Create(it => it.DisabledTextColor).WithDefaultValue(Color.Default).AsProperty();

        public static readonly BindableProperty IconColorProperty =
            builder.Create(it => it.IconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        public static readonly BindableProperty PressedIconColorProperty =
            builder.Create(it => it.PressedIconColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty DisabledIconColorProperty =
            builder.Create(it => it.DisabledIconColor).WithDefaultValue(Color.Default).AsProperty();

        public static readonly BindableProperty BorderColorProperty =
            builder.Create(it => it.BorderColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty PressedBorderColorProperty =
            builder.Create(it => it.PressedBorderColor).WithDefaultValue(Color.Default).AsProperty();
        public static readonly BindableProperty DisabledBorderColorProperty =
            builder.Create(it => it.DisabledBorderColor).WithDefaultValue(Color.Default).AsProperty();

        public static readonly BindableProperty CornerRadiusProperty = builder
            .Create(it => it.CornerRadius).WithDefaultValue(default(CornerRadius)).AsProperty();
        public static readonly BindableProperty BorderThicknessProperty =
            builder.Create(it => it.BorderThickness).WithDefaultValue(0d).AsProperty();
        public static readonly BindableProperty PaddingProperty =
            builder.Create(it => it.Padding).WithDefaultValue(new Thickness(0)).AsProperty();

        public static readonly BindableProperty IconVisibleProperty =
           builder.Create(it => it.IconVisible).WithDefaultValue(true).AsProperty();

        public static readonly BindableProperty IconIndentProperty =
            builder.Create(it => it.IconIndent).WithDefaultValue(0d).AsProperty();

        public static readonly BindableProperty IconHorizontalPositionProperty =
            builder.Create(it => it.IconHorizontalPosition).WithDefaultValue(IconHorizontalPosition.Left).AsProperty();

        /// <summary>
        /// WhenChanging runs while the old command is still stored and detaches its
        /// CanExecuteChanged handler. WhenChanged then attaches to the new one. Without that order,
        /// a replaced command could keep setting IsEnabled.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            builder.Create(it => it.Command).WithDefaultValue(null).WhenChanged((it) => it.OnCommandChanged())
                .WhenChanging(it => it.OnCommandChanging()).AsProperty();
        /// <summary>
        /// A new parameter re-evaluates CanExecute at once, because the enabled state depends on
        /// the parameter as well as the command.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            builder.Create(it => it.CommandParameter).WithDefaultValue(null).WhenChanged(it => it.OnCommandCanExecuteChanged(it, EventArgs.Empty)).AsProperty();


        public static readonly BindableProperty FontAttributesProperty =
            builder.Create(it => it.FontAttributes).WithDefaultValue(FontAttributes.None).AsProperty();
        public static readonly BindableProperty FontFamilyProperty =
            builder.Create(it => it.FontFamily).WithDefaultValue(null).AsProperty();
        public static readonly BindableProperty FontSizeProperty =
            builder.Create(it => it.FontSize).WithDefaultValue(double.MinValue).AsProperty();

        public static readonly BindableProperty ShowShadowProperty = builder
            .Create(it => it.ShowShadow)
            .WithDefaultValue(false).AsProperty();

        public static readonly BindableProperty UseRippleEffectProperty = builder
            .Create(it => it.UseRippleEffect).WithDefaultValue(true).AsProperty();

        public string Text {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public View Content {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }
        public CornerMode CornerMode {
            get => (CornerMode)GetValue(CornerModeProperty);
            set => SetValue(CornerModeProperty, value);
        }
        public Color PressedBackgroundColor {
            get => (Color)GetValue(PressedBackgroundColorProperty);
            set => SetValue(PressedBackgroundColorProperty, value);
        }
        public Color DisabledBackgroundColor {
            get => (Color)GetValue(DisabledBackgroundColorProperty);
            set => SetValue(DisabledBackgroundColorProperty, value);
        }

        public Color TextColor {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
        public Color PressedTextColor {
            get => (Color)GetValue(PressedTextColorProperty);
            set => SetValue(PressedTextColorProperty, value);
        }
        public Color DisabledTextColor {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        public Color BorderColor {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
        public Color PressedBorderColor {
            get => (Color)GetValue(PressedBorderColorProperty);
            set => SetValue(PressedBorderColorProperty, value);
        }
        public Color DisabledBorderColor {
            get => (Color)GetValue(DisabledBorderColorProperty);
            set => SetValue(DisabledBorderColorProperty, value);
        }

        public CornerRadius CornerRadius {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        public double BorderThickness {
            get => (double)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }
        public Thickness Padding {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public ImageSource Icon {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        public Color IconColor {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }
        public Color PressedIconColor {
            get => (Color)GetValue(PressedIconColorProperty);
            set => SetValue(PressedIconColorProperty, value);
        }
        public Color DisabledIconColor {
            get => (Color)GetValue(DisabledIconColorProperty);
            set => SetValue(DisabledIconColorProperty, value);
        }
        public double IconIndent {
            get => (double)GetValue(IconIndentProperty);
            set => SetValue(IconIndentProperty, value);
        }
        public IconHorizontalPosition IconHorizontalPosition
        {
            get => (IconHorizontalPosition)GetValue(IconHorizontalPositionProperty);
            set => SetValue(IconHorizontalPositionProperty, value);
        }

        public bool IconVisible {
            get => (bool)GetValue(IconVisibleProperty);
            set => SetValue(IconVisibleProperty, value);
        }

        public ICommand Command {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public object CommandParameter {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public FontAttributes FontAttributes {
            get => (FontAttributes)GetValue(FontAttributesProperty);
            set => SetValue(FontAttributesProperty, value);
        }
        public string FontFamily {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
        /// <summary>
        /// Lets XAML give named sizes, such as "Large", as well as numbers, through the
        /// Xamarin.Forms FontSizeConverter.
        /// </summary>
        [Xamarin.Forms.TypeConverter(typeof(FontSizeConverter))]
        public double FontSize {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public bool ShowShadow {
            get => (bool)GetValue(ShowShadowProperty);
            set => SetValue(ShowShadowProperty, value);
        }

        public bool UseRippleEffect {
            get => (bool)GetValue(UseRippleEffectProperty);
            set => SetValue(UseRippleEffectProperty, value);
        }

        /// <summary>
        /// The setter writes through IsPressedPropertyKey because the public property is read-only.
        /// </summary>
        public bool IsPressed { get => (bool)GetValue(IsPressedProperty); private set => SetValue(IsPressedPropertyKey, value); }

        /// <summary>
        /// Built once in the constructor around this button instance.
        /// </summary>
        internal SimpleButtonStyle DefaultThemeStyle { get; }

        public SimpleButton() {
            // The core theme is loaded before the default style object for this button is created.
            ThemeLoader<StylesCore>.Instance.LoadTheme();
            DefaultThemeStyle = new SimpleButtonStyle(this);
        }

        protected virtual void OnContentChanged() {
            // Setting Content to null leaves nothing to reparent.
            if (Content != null) Content.Parent = this;
        }
        /// <summary>
        /// Passes the new BindingContext on to Content and Icon as inherited context, so bindings
        /// declared on them resolve against the button's context. Null values are skipped.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            SetInheritedContext(Content);
            SetInheritedContext(Icon);
        }

        protected override void ChangeVisualState() {
            // "Pressed" is used only while the button is both enabled and pressed. Otherwise the
            // base VisualElement logic chooses among its usual states, such as Normal or Disabled.
            if (IsEnabled && IsPressed) VisualStateManager.GoToState(this, "Pressed");
            else base.ChangeVisualState();
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old source to the new one. It also hands
        /// the new source the current BindingContext, so an icon swapped in after the context was
        /// set still binds.
        /// </summary>
        protected void OnIconChanged(ImageSource oldSource, ImageSource newSource) {
            if (oldSource != null) oldSource.PropertyChanged -= OnIconPropertyChanged; 
            if (newSource != null) {
                newSource.PropertyChanged += OnIconPropertyChanged;
                SetInheritedContext(newSource);
            }
        }
        protected void SetInheritedContext(BindableObject bindableObject) {
            if (bindableObject != null) BindableObject.SetInheritedBindingContext(bindableObject, BindingContext);
        }
        /// <summary>
        /// Internal, so code other than the icon relay can also raise IconPropertyChanged with a
        /// chosen property name.
        /// </summary>
        internal void RaiseIconSourcePropertyChanged(string propertyName) => IconPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        void OnIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            RaiseIconSourcePropertyChanged(e.PropertyName);
        }
        void OnIsPressedChanged() {
            ChangeVisualState();
        }
        void OnCommandChanged() {
            // Clearing the command resets IsEnabled to true, so a button that a command's
            // CanExecute had disabled becomes usable again.
            if (Command == null) SetValueFromRenderer(IsEnabledProperty, true);
            else {
                Command.CanExecuteChanged += OnCommandCanExecuteChanged;
                // Evaluates CanExecute right away, so IsEnabled matches the new command without
                // waiting for its first CanExecuteChanged.
                OnCommandCanExecuteChanged(null, EventArgs.Empty);
            }
        }
        void OnCommandChanging() {
            if (Command != null) {
                Command.CanExecuteChanged -= OnCommandCanExecuteChanged;
            }
        }
        void OnCommandCanExecuteChanged(object sender, EventArgs e) {
            // With a command bound, IsEnabled is overwritten by CanExecute(CommandParameter) on
            // every evaluation. Any value set by hand lasts only until the next CanExecuteChanged
            // or parameter change.
            if (Command != null) SetValue(IsEnabledProperty, Command.CanExecute(CommandParameter));
        }

        /// <summary>
        /// Command is read once into a local, so CanExecute and Execute use the same instance.
        /// CanExecute is checked again here even though it already controls IsEnabled.
        /// </summary>
        void IButtonController.SendClicked() {
            if (!IsEnabled) {
                return;
            }
            var command = Command;
            if (command?.CanExecute(CommandParameter) == true)
                command?.Execute(CommandParameter);
            RaiseClicked();
        }
        /// <summary>
        /// IsPressed is set before Pressed is raised, so the visual state is already "Pressed" when
        /// handlers run.
        /// </summary>
        void IButtonController.SendPressed() {
            if (!IsEnabled) {
                return;
            }
            IsPressed = true;
            RaisePressed();
        }
        /// <summary>
        /// When the button is disabled, this returns before clearing IsPressed, so IsPressed keeps
        /// its current value.
        /// </summary>
        void IButtonController.SendReleased() {
            if (!IsEnabled) {
                return;
            }
            IsPressed = false;
            RaiseReleased();
        }
        /// <summary>
        /// The raisers use null-conditional invocation, so with no subscribers nothing happens.
        /// </summary>
        void RaiseClicked() {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
        void RaisePressed() {
            Pressed?.Invoke(this, EventArgs.Empty);
        }
        void RaiseReleased() {
            Released?.Invoke(this, EventArgs.Empty);
        }
    }
}
