/*
 * Declares the bindable properties shared by text editors: text, read-only state, cursor and
 * selection, keyboard, a character limit with its overflow mode and counter indent, and a command
 * run on text change. Each is registered either with BindingUtils or with the fluent
 * BindableRegistrar, and the CLR wrappers only read and write the stores. Text binds two-way by
 * default, and each change calls OnTextChanged, which raises TextChanged and then runs
 * TextChangedCommand.
 */
using System.Windows.Input;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    public abstract partial class TextEditBase : EditBase {
        /// <summary>
        /// Defaults to OverflowMode.None.
        /// </summary>
        public static readonly BindableProperty MaxCharacterCountOverflowModeProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEditBase, OverflowMode>(t => t.MaxCharacterCountOverflowMode, OverflowMode.None);
        public static readonly BindableProperty IsReadOnlyProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEditBase, bool>(t => t.IsReadOnly, false);
        /// <summary>
        /// The cursor position defaults to 0.
        /// </summary>
        public static readonly BindableProperty CursorPositionProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEditBase, int>(t => t.CursorPosition, 0);
        /// <summary>
        /// The selection start and length both default to 0.
        /// </summary>
        public static readonly BindableProperty SelectionStartProperty = 
            BindableRegistrar<TextEditBase>.Register(t => t.SelectionStart).WithDefaultValue(0).AsProperty();
        public static readonly BindableProperty SelectionLengthProperty =
            BindableRegistrar<TextEditBase>.Register(t => t.SelectionLength).WithDefaultValue(0).AsProperty();
        /// <summary>
        /// Defaults to Keyboard.Text.
        /// </summary>
        public static readonly BindableProperty KeyboardProperty =
            BindableRegistrar<TextEditBase>.Register(t => t.Keyboard).WithDefaultValue(Keyboard.Text).AsProperty();
        /// <summary>
        /// TwoWay is the default mode for bindings that do not set one, so edits flow back to the
        /// source; the WhenChanged callback routes each change into OnTextChanged.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableRegistrar<TextEditBase>.Register(t => t.Text).WithDefaultBinding(BindingMode.TwoWay).WhenChanged(t => t.OnTextChanged()).AsProperty();
        /// <summary>
        /// The maximum character count defaults to 0.
        /// </summary>
        public static readonly BindableProperty MaxCharacterCountProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEditBase, int>(t => t.MaxCharacterCount, 0);
        /// <summary>
        /// The counter indent defaults to 0.
        /// </summary>
        public static readonly BindableProperty CharacterCounterIndentProperty =
            BindingUtils.Instance.CreateBindableProperty<TextEditBase, double>(t => t.CharacterCounterIndent, 0d);
        /// <summary>
        /// The command and its parameter are registered without a default value.
        /// </summary>
        public static readonly BindableProperty TextChangedCommandProperty =
            BindableRegistrar<TextEditBase>.Register(t => t.TextChangedCommand).AsProperty();
        public static readonly BindableProperty TextChangedCommandParameterProperty =
            BindableRegistrar<TextEditBase>.Register(t => t.TextChangedCommandParameter).AsProperty();
        public OverflowMode MaxCharacterCountOverflowMode {
            get { return (OverflowMode)GetValue(MaxCharacterCountOverflowModeProperty); }
            set { SetValue(MaxCharacterCountOverflowModeProperty, value); }
        }
        public bool IsReadOnly {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set {SetValue(IsReadOnlyProperty, value); }
        }
        public int CursorPosition {
            get { return (int)GetValue(CursorPositionProperty); }
            set {SetValue(CursorPositionProperty, value); }
        }
        public int SelectionStart {
            get { return (int)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }
        public int SelectionLength {
            get { return (int)GetValue(SelectionLengthProperty); }
            set { SetValue(SelectionLengthProperty, value); }
        }
        public Keyboard Keyboard {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }
        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public int MaxCharacterCount {
            get { return (int)GetValue(MaxCharacterCountProperty); }
            set { SetValue(MaxCharacterCountProperty, value); }
        }
        public double CharacterCounterIndent {
            get { return (double)GetValue(CharacterCounterIndentProperty); }
            set { SetValue(CharacterCounterIndentProperty, value); }
        }
        public ICommand TextChangedCommand {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set { SetValue(TextChangedCommandProperty, value); }
        }
        public object TextChangedCommandParameter {
            get { return GetValue(TextChangedCommandParameterProperty); }
            set { SetValue(TextChangedCommandParameterProperty, value); }
        }
    }
}
