/*
 * Implements an autocomplete text editor whose settings are all bindable properties, and which
 * reports text changes, chosen suggestions and submitted queries both as .NET events and as bound
 * commands. An items source provider can be attached. When it is assigned, it is linked back to
 * the editor and given the editor's binding context, and when it is replaced, the old one is
 * unlinked. The notification methods are reachable only through IAutoCompleteEditController, so
 * whatever code holds the editor as that interface drives the events. The submit icon reports its
 * own property changes through the shared icon path, tagged with IconType.Submit.
 */
using System;
using System.Windows.Input;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public class AutoCompleteEdit : ItemsEditBase, IAutoCompleteEditController, IBindingContextParent {
        /// <summary>
        /// Registrar instance used only by SubmitIconProperty's Create call; the other
        /// registrar-built properties go through the static
        /// BindableRegistrar&lt;AutoCompleteEdit&gt;.Register instead.
        /// </summary>
        private static readonly BindableRegistrar<AutoCompleteEdit> builder = BindableRegistrar.New<AutoCompleteEdit>();

        /// <summary>
        /// The change callback receives the previous provider, so OnItemsSourceProviderChanged can
        /// detach it before attaching the new value.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProviderProperty =
            BindableRegistrar<AutoCompleteEdit>.Register(t => t.ItemsSourceProvider)
                .WhenChanged((t, oldProvider, newProvider) => t.OnItemsSourceProviderChanged(oldProvider))
                .AsProperty();

        /// <summary>
        /// TwoWay, so text typed in the editor flows back to a bound source property.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.Text, null, BindingMode.TwoWay);
        public static readonly BindableProperty NoSuggestionsTextProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.NoSuggestionsText, null, BindingMode.TwoWay);
        /// <summary>
        /// OneWay by default, yet AsyncItemsSourceProvider writes this property directly while its
        /// requests run.
        /// </summary>
        public static readonly BindableProperty IsLoadingInProgressProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.IsLoadingInProgress, false, BindingMode.OneWay);
        /// <summary>
        /// Defaults to Auto; AsyncItemsSourceProvider switches it to Manual when attached and then
        /// sets IsLoadingInProgress itself.
        /// </summary>
        public static readonly BindableProperty LoadingProgressModeProperty =
            BindableRegistrar<AutoCompleteEdit>.Register(t => t.LoadingProgressMode).WithDefaultValue(LoadingProgressMode.Auto).AsProperty();

        /// <summary>
        /// The key stays internal, so only this assembly can write ChosenSuggestion; the public
        /// property below lets others read and bind it.
        /// </summary>
        internal static readonly BindablePropertyKey ChosenSuggestionPropertyKey = BindableRegistrar<AutoCompleteEdit>.Register(t => t.ChosenSuggestion).AsReadOnlyProperty();
        public static readonly BindableProperty ChosenSuggestionProperty = ChosenSuggestionPropertyKey.BindableProperty;
        public static readonly BindableProperty CursorPositionProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.CursorPosition, 0, BindingMode.OneWay);
        public static readonly BindableProperty SelectionStartProperty = BindableRegistrar<AutoCompleteEdit>.Register(t => t.SelectionStart).WithDefaultValue(0).AsProperty();
        public static readonly BindableProperty SelectionLengthProperty = BindableRegistrar<AutoCompleteEdit>.Register(t => t.SelectionLength).WithDefaultValue(0).AsProperty();
        /// <summary>
        /// On change, OnIconChanged gets the old and new icons together with
        /// OnSubmitIconPropertyChanged, which tags later icon property changes as IconType.Submit.
        /// </summary>
        public static readonly BindableProperty SubmitIconProperty = builder.Create(t => t.SubmitIcon)
            .WithDefaultValue(null).WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnSubmitIconPropertyChanged))
            .AsProperty();

        public static readonly BindableProperty SubmitIconVisibilityProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.SubmitIconVisibility, IconVisibility.Auto, BindingMode.OneWay);
        public static readonly BindableProperty SubmitIconColorProperty = BindableRegistrar<AutoCompleteEdit>.Register(t => t.SubmitIconColor).WithDefaultValue(new Color(double.NaN)).AsProperty();
        /// <summary>
        /// Registered with no explicit default value, unlike SubmitIconColor.
        /// </summary>
        public static readonly BindableProperty WaitIndicatorColorProperty =
            BindableRegistrar<AutoCompleteEdit>.Register(t => t.WaitIndicatorColor)
                .AsProperty();
        public static readonly BindableProperty TextChangedCommandProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.TextChangedCommand, null, BindingMode.OneWay);
        public static readonly BindableProperty SuggestionChosenCommandProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.SuggestionChosenCommand, null, BindingMode.OneWay);
        public static readonly BindableProperty SuggestionChosenCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.SuggestionChosenCommandParameter, null, BindingMode.OneWay);
        public static readonly BindableProperty QuerySubmittedCommandProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.QuerySubmittedCommand, null, BindingMode.OneWay);
        public static readonly BindableProperty QuerySubmittedCommandParameterProperty = BindingUtils.Instance.CreateBindableProperty((AutoCompleteEdit t) => t.QuerySubmittedCommandParameter, null, BindingMode.OneWay);

        /// <summary>
        /// Sets the return key type to Search through SetValueFromRenderer rather than SetValue, so
        /// no caller has to set it.
        /// </summary>
        public AutoCompleteEdit() {
            SetValueFromRenderer(ReturnTypeProperty, ReturnType.Search);
        }
        public ItemsSourceProviderBase ItemsSourceProvider {
            get => (ItemsSourceProviderBase)GetValue(ItemsSourceProviderProperty);
            set => SetValue(ItemsSourceProviderProperty, value);
        }
        public string Text {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public string NoSuggestionsText {
            get => (string)GetValue(NoSuggestionsTextProperty);
            set => SetValue(NoSuggestionsTextProperty, value);
        }
        public bool IsLoadingInProgress {
            get => (bool)GetValue(IsLoadingInProgressProperty);
            set => SetValue(IsLoadingInProgressProperty, value);
        }
        public LoadingProgressMode LoadingProgressMode {
            get => (LoadingProgressMode)GetValue(LoadingProgressModeProperty);
            set => SetValue(LoadingProgressModeProperty, value);
        }
        /// <summary>
        /// The setter is internal, so code outside this assembly can read the chosen suggestion but
        /// not replace it.
        /// </summary>
        public object ChosenSuggestion {
            get => GetValue(ChosenSuggestionProperty);
            internal set => SetValue(ChosenSuggestionPropertyKey, value);
        }
        public int CursorPosition {
            get => (int)GetValue(CursorPositionProperty);
            set => SetValue(CursorPositionProperty, value);
        }
        public int SelectionStart {
            get => (int)GetValue(SelectionStartProperty);
            set => SetValue(SelectionStartProperty, value);
        }
        public int SelectionLength {
            get => (int)GetValue(SelectionLengthProperty);
            set => SetValue(SelectionLengthProperty, value);
        }
        public ImageSource SubmitIcon {
            get => (ImageSource)GetValue(SubmitIconProperty);
            set => SetValue(SubmitIconProperty, value);
        }
        public IconVisibility SubmitIconVisibility {
            get => (IconVisibility)GetValue(SubmitIconVisibilityProperty);
            set => SetValue(SubmitIconVisibilityProperty, value);
        }
        public Color SubmitIconColor {
            get => (Color)GetValue(SubmitIconColorProperty);
            set => SetValue(SubmitIconColorProperty, value);
        }
        public Color WaitIndicatorColor {
            get => (Color)GetValue(WaitIndicatorColorProperty);
            set => SetValue(WaitIndicatorColorProperty, value);
        }
        public ICommand TextChangedCommand {
            get => (ICommand)GetValue(TextChangedCommandProperty);
            set => SetValue(TextChangedCommandProperty, value);
        }
        public ICommand SuggestionChosenCommand {
            get => (ICommand)GetValue(SuggestionChosenCommandProperty);
            set => SetValue(SuggestionChosenCommandProperty, value);
        }
        public object SuggestionChosenCommandParameter {
            get => GetValue(SuggestionChosenCommandParameterProperty);
            set => SetValue(SuggestionChosenCommandParameterProperty, value);
        }
        public ICommand QuerySubmittedCommand {
            get => (ICommand)GetValue(QuerySubmittedCommandProperty);
            set => SetValue(QuerySubmittedCommandProperty, value);
        }
        public object QuerySubmittedCommandParameter {
            get => GetValue(QuerySubmittedCommandParameterProperty);
            set => SetValue(QuerySubmittedCommandParameterProperty, value);
        }
        /// <summary>
        /// Carries the reason for the text change; the same reason is passed as the
        /// TextChangedCommand parameter.
        /// </summary>
        public event EventHandler<AutoCompleteEditTextChangedEventArgs> TextChanged;
        public event EventHandler SuggestionChosen;
        public event EventHandler QuerySubmitted;
        private AutoCompleteEditStyle defaultThemeStyle;
        /// <summary>
        /// Hides the base member and caches the base style cast to AutoCompleteEditStyle on first
        /// read; the cast throws if the base style is any other type.
        /// </summary>
        internal new AutoCompleteEditStyle DefaultThemeStyle => defaultThemeStyle ?? (defaultThemeStyle = (AutoCompleteEditStyle)base.DefaultThemeStyle);
        /// <summary>
        /// Passes the new context to the provider and the submit icon, so bindings declared on them
        /// resolve against the editor's context.
        /// </summary>
        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            SetInheritedContext(ItemsSourceProvider);
            SetInheritedContext(SubmitIcon);
        }
        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new AutoCompleteEditStyle(this);
        }
        /// <summary>
        /// Clearing the old provider's Editor first stops it acting on this editor. A null new
        /// provider leaves the editor with none. A new provider gets the current BindingContext
        /// right away, because OnBindingContextChanged only runs on later changes.
        /// </summary>
        void OnItemsSourceProviderChanged(ItemsSourceProviderBase oldProvider) {
            if(oldProvider != null)
                oldProvider.Editor = null;
            if(ItemsSourceProvider == null)
                return;
            ItemsSourceProvider.Editor = this;
            SetInheritedBindingContext(ItemsSourceProvider, BindingContext);
        }
        /// <summary>
        /// Raises the event first and then runs TextChangedCommand. The command parameter is the
        /// change reason from the event args, not a separate parameter property.
        /// </summary>
        void IAutoCompleteEditController.SendTextChanged(AutoCompleteEditTextChangeReason reason) {
            AutoCompleteEditTextChangedEventArgs args = new AutoCompleteEditTextChangedEventArgs(reason);
            TextChanged?.Invoke(this, args);
            ExecuteCommand(TextChangedCommand, args.Reason);
        }
        /// <summary>
        /// Raises SuggestionChosen and then runs SuggestionChosenCommand with its bound parameter,
        /// in that order.
        /// </summary>
        void IAutoCompleteEditController.SendSuggestionChosen() {
            SuggestionChosen?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(SuggestionChosenCommand, SuggestionChosenCommandParameter);
        }
        /// <summary>
        /// Raises QuerySubmitted and then runs QuerySubmittedCommand with its bound parameter.
        /// </summary>
        void IAutoCompleteEditController.SendQuerySubmitted() {
            QuerySubmitted?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(QuerySubmittedCommand, QuerySubmittedCommandParameter);
        }
        void IBindingContextParent.ChildChanged(BindableObject oldObj, BindableObject newObj) {
        }
        /// <summary>
        /// Forwards only the property name, tagged as IconType.Submit, so the shared icon
        /// notification can tell which icon changed.
        /// </summary>
        void OnSubmitIconPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            RaiseIconPropertyChanged(IconType.Submit, e.PropertyName);
        }
    }
}
