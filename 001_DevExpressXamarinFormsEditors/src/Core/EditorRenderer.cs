/*
 * Turns user actions from a platform renderer into changes on one editor view, and keeps that
 * editor's DisplayText current. Get creates one renderer per view on first use. The constructor
 * subscribes to the view's property changes and selection requests and copies NumericEdit settings
 * into its manager. Type, Return, ClickIcon, Pick and Tap write values with SetValueFromRenderer
 * and raise controller events. OnElementPropertyChanged then mirrors numeric and time values,
 * reports programmatic AutoCompleteEdit text changes and recomputes DisplayText. Two flags shape
 * that handler: isUserInput stops user text from being reported as programmatic, and isTimeSync
 * stops the Time and TimeSpan mirroring from re-entering itself.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Core;
using DevExpress.XamarinForms.Editors.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.NativeImplementation {
    // The part a platform renderer plays for an editor: it shows the editor's values and sends what the user does
    // (types, taps an icon or the button, picks an item) to the editor through its controller interfaces.
    public class EditorRenderer {
        /// <summary>
        /// The table holds its key weakly, so a renderer lives no longer than its view and needs no
        /// explicit removal.
        /// </summary>
        static readonly ConditionalWeakTable<View, EditorRenderer> renderers = new ConditionalWeakTable<View, EditorRenderer>();
        public static EditorRenderer Get(View editor) {
            // The factory runs only when the view has no entry yet, so every later call for the
            // same view returns the same renderer.
            return renderers.GetValue(editor, it => new EditorRenderer(it));
        }

        readonly View element;
        /// <summary>
        /// True only while this renderer writes text itself, so that the AutoCompleteEdit text
        /// change it causes is not reported again as ProgrammaticChange.
        /// </summary>
        bool isUserInput;
        /// <summary>
        /// True while one of Time or TimeSpan is being written from the other, so the change event
        /// of that second write does not mirror back.
        /// </summary>
        bool isTimeSync;

        EditorRenderer(View element) {
            this.element = element;
            // From here on, every property change of the view reaches OnElementPropertyChanged,
            // which keeps the manager and DisplayText in step.
            element.PropertyChanged += OnElementPropertyChanged;
            if(element is TextEditBase textEdit)
                textEdit.SelectionSet += OnSelectionSet;
            // Copies the starting NumericEdit state once; later changes to these five properties
            // are copied in OnElementPropertyChanged.
            if(element is NumericEdit numericEdit) {
                NumericEditManager manager = numericEdit.Manager;
                manager.AllowNullValue = numericEdit.AllowNullValue;
                manager.AllowLooping = numericEdit.AllowLooping;
                manager.MinValue = numericEdit.MinValue;
                manager.MaxValue = numericEdit.MaxValue;
                manager.Value = numericEdit.Value;
            }
            // Gives DisplayText its first value, before any property has changed.
            UpdateDisplayText();
        }

        /// <summary>
        /// Replaced on each filtering keystroke of a ComboBoxEdit and kept until the next one; it
        /// stays null until the first filtering.
        /// </summary>
        public IList FilteredItems { get; private set; }

        public void Type(string text) {
            isUserInput = true;
            // Cases are tried in order and the first match wins, so an editor that matches only a
            // case whose read-only condition fails is left unchanged.
            switch(element) {
                case NumericEdit numericEdit when !numericEdit.IsReadOnly:
                    numericEdit.Manager.Text = text;
                    break;
                case TextEditBase textEdit when !textEdit.IsReadOnly:
                    // With LimitInput and a limit of 5, typing "abcdefg" stores "abcde"; a limit
                    // of 0 or less means no cut.
                    if(textEdit.MaxCharacterCountOverflowMode == OverflowMode.LimitInput && textEdit.MaxCharacterCount > 0 && text.Length > textEdit.MaxCharacterCount)
                        text = text.Substring(0, textEdit.MaxCharacterCount);
                    textEdit.SetValueFromRenderer(TextEditBase.TextProperty, text);
                    break;
                // This case has no read-only check; the UserInput event is sent here, and because
                // isUserInput is set, the property-changed handler adds no second event.
                case AutoCompleteEdit autoCompleteEdit:
                    autoCompleteEdit.SetValueFromRenderer(AutoCompleteEdit.TextProperty, text);
                    ((IAutoCompleteEditController)autoCompleteEdit).SendTextChanged(AutoCompleteEditTextChangeReason.UserInput);
                    break;
                case ComboBoxEdit comboBoxEdit when comboBoxEdit.IsFilterEnabled:
                    comboBoxEdit.SearchText = text;
                    // Keeps each item of CollectionWrapper, in its order, for which IsMatch holds,
                    // then opens the drop-down to show them.
                    FilteredItems = Enumerable.Range(0, comboBoxEdit.CollectionWrapper.Count).Select(i => comboBoxEdit.CollectionWrapper[i])
                        .Where(item => IsMatch(comboBoxEdit, item, text)).ToList();
                    comboBoxEdit.IsDropDownOpen = true;
                    break;
            }
            // Cleared after the switch, so every write made above counted as user input.
            isUserInput = false;
        }
        /// <summary>
        /// An AutoCompleteEdit gets QuerySubmitted before the Completed that every editor gets; the
        /// element must implement IEditController or the cast throws.
        /// </summary>
        public void Return() {
            if(element is AutoCompleteEdit autoCompleteEdit)
                ((IAutoCompleteEditController)autoCompleteEdit).SendQuerySubmitted();
            ((IEditController)element).SendCompleted();
        }
        /// <summary>
        /// The icon string must be an IconType member name, since Enum.Parse throws for any other;
        /// each case also casts the element to the type that icon belongs to.
        /// </summary>
        public void ClickIcon(string icon) {
            var controller = (IEditController)element;
            switch((IconType)Enum.Parse(typeof(IconType), icon)) {
                case IconType.Start: controller.SendStartIconClicked(); break;
                case IconType.End: controller.SendEndIconClicked(); break;
                case IconType.Error: controller.SendErrorIconClicked(); break;
                case IconType.IncValue: ((INumericEditController)element).SendUpIconClicked(); break;
                case IconType.DecValue: ((INumericEditController)element).SendDownIconClicked(); break;
                case IconType.Submit: Return(); break;
                case IconType.DropDown:
                    ((ItemsEditBase)element).IsDropDownOpen = !((ItemsEditBase)element).IsDropDownOpen;
                    break;
                case IconType.Date:
                    // A true result from the controller keeps the picker closed, and only false
                    // opens it.
                    if(!((IDateEditController)element).SendDateIconClicked())
                        ((DateEdit)element).IsPickerShown = true;
                    break;
                case IconType.Time:
                    if(!((ITimeEditController)element).SendTimeIconClicked())
                        ((TimeEdit)element).IsPickerShown = true;
                    break;
                case IconType.Clear:
                    // A true result skips the clearing. Otherwise a NumericEdit clears through its
                    // manager, and other editors take an empty Type call, which keeps its
                    // read-only and filtering rules.
                    if(controller.SendClearIconClicked())
                        break;
                    if(element is NumericEdit numericEdit)
                        numericEdit.Manager.ClearText();
                    else
                        Type(string.Empty);
                    break;
            }
        }
        /// <summary>
        /// Each case writes the picked value and then closes its drop-down or picker; a value of
        /// the wrong type makes the cast in the date and time cases throw.
        /// </summary>
        public void Pick(object value) {
            switch(element) {
                case ComboBoxEdit comboBoxEdit:
                    comboBoxEdit.SetValueFromRenderer(ComboBoxEdit.SelectedItemProperty, value);
                    comboBoxEdit.IsDropDownOpen = false;
                    break;
                case AutoCompleteEdit autoCompleteEdit:
                    var controller = (IAutoCompleteEditController)autoCompleteEdit;
                    // Set around the text write, so the property-changed handler does not report
                    // it as ProgrammaticChange. The SuggestionChosen text change and the
                    // SuggestionChosen event follow, in that order.
                    isUserInput = true;
                    autoCompleteEdit.ChosenSuggestion = value;
                    autoCompleteEdit.SetValueFromRenderer(AutoCompleteEdit.TextProperty, autoCompleteEdit.ItemFormatter.Format(value));
                    isUserInput = false;
                    controller.SendTextChanged(AutoCompleteEditTextChangeReason.SuggestionChosen);
                    controller.SendSuggestionChosen();
                    autoCompleteEdit.IsDropDownOpen = false;
                    break;
                case DateEdit dateEdit:
                    DateTime date = (DateTime)value;
                    // Clamps into the allowed range: a date before MinDate is stored as MinDate,
                    // one after MaxDate as MaxDate, and any other date as it is.
                    date = date < dateEdit.MinDate ? dateEdit.MinDate : date > dateEdit.MaxDate ? dateEdit.MaxDate : date;
                    dateEdit.SetValueFromRenderer(DateEdit.DateProperty, date);
                    dateEdit.IsPickerShown = false;
                    break;
                case TimeEdit timeEdit:
                    timeEdit.SetValueFromRenderer(TimeEdit.TimeSpanProperty, (TimeSpan)value);
                    timeEdit.IsPickerShown = false;
                    break;
            }
        }
        public void Tap() {
            if(element is CheckEdit checkEdit) {
                // The cycle is false to true, and true to null when AllowIndeterminateInput is
                // set, else to false. Null goes to false, since it matches neither comparison.
                bool? isChecked = checkEdit.IsChecked;
                checkEdit.SetValueFromRenderer(CheckEdit.IsCheckedProperty,
                    isChecked == false ? true : isChecked == true && checkEdit.AllowIndeterminateInput ? null : (object)false);
            }
            // Checked separately from the CheckEdit case, so an element can be both. A button gets
            // pressed, released and clicked, in that order.
            if(element is IButtonController button) {
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
            }
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch(element) {
                case NumericEdit numericEdit:
                    NumericEditManager manager = numericEdit.Manager;
                    switch(e.PropertyName) {
                        case nameof(NumericEdit.Value): manager.Value = numericEdit.Value; break;
                        case nameof(NumericEdit.MinValue): manager.MinValue = numericEdit.MinValue; break;
                        case nameof(NumericEdit.MaxValue): manager.MaxValue = numericEdit.MaxValue; break;
                        case nameof(NumericEdit.AllowNullValue): manager.AllowNullValue = numericEdit.AllowNullValue; break;
                        case nameof(NumericEdit.AllowLooping): manager.AllowLooping = numericEdit.AllowLooping; break;
                    }
                    break;
                case AutoCompleteEdit autoCompleteEdit when e.PropertyName == nameof(AutoCompleteEdit.Text) && !isUserInput:
                    ((IAutoCompleteEditController)autoCompleteEdit).SendTextChanged(AutoCompleteEditTextChangeReason.ProgrammaticChange);
                    break;
                // Either property change rewrites the other through DateTimeConverter; the current
                // value of the other, or Zero or Today when it is null, goes in as the second
                // argument.
                case TimeEdit timeEdit when !isTimeSync && (e.PropertyName == nameof(TimeEdit.Time) || e.PropertyName == nameof(TimeEdit.TimeSpan)):
                    isTimeSync = true;
                    if(e.PropertyName == nameof(TimeEdit.Time))
                        timeEdit.SetValueFromRenderer(TimeEdit.TimeSpanProperty, DateTimeConverter.TimeSpanFromTime(timeEdit.Time, timeEdit.TimeSpan ?? TimeSpan.Zero));
                    else
                        timeEdit.SetValueFromRenderer(TimeEdit.TimeProperty, DateTimeConverter.TimeFromTimeSpan(timeEdit.TimeSpan, timeEdit.Time ?? DateTime.Today));
                    isTimeSync = false;
                    // Called once per outer change, after both properties agree and the guard is
                    // down.
                    timeEdit.OnTimeChanged();
                    break;
            }
            // The DisplayText write at the end of UpdateDisplayText would otherwise lead back
            // here.
            if(e.PropertyName != nameof(EditBase.DisplayText))
                UpdateDisplayText();
        }
        void OnSelectionSet(object sender, SelectionSetEventArgs e) {
            var textEdit = (TextEditBase)element;
            // Clamps the request to the text: with "hello", start 7 and length 3 give start 5 and
            // length 0, and start 2 and length 10 give length 3. A null text counts as length 0.
            int length = textEdit.Text?.Length ?? 0;
            int start = Math.Min(e.SelectionStart, length);
            textEdit.SetValueFromRenderer(TextEditBase.SelectionStartProperty, start);
            textEdit.SetValueFromRenderer(TextEditBase.SelectionLengthProperty, Math.Min(e.SelectionLength, length - start));
        }
        void UpdateDisplayText() {
            string text;
            switch(element) {
                case NumericEdit numericEdit:
                    text = NumericEditFormatter.GetDisplayText(numericEdit.Value, numericEdit.MaxDecimalDigitCount, numericEdit.DisplayFormat);
                    break;
                // A TextEdit with both a DisplayFormat and a Text is formatted; if either is
                // empty, the next case shows the raw Text.
                case TextEdit textEdit when !string.IsNullOrEmpty(textEdit.DisplayFormat) && !string.IsNullOrEmpty(textEdit.Text):
                    text = FormatStringConverter.GetFormattedValue(textEdit.DisplayFormat, textEdit.Text, null)?.ToString();
                    break;
                case TextEditBase textEdit:
                    text = textEdit.Text;
                    break;
                case AutoCompleteEdit autoCompleteEdit:
                    text = autoCompleteEdit.Text;
                    break;
                case ComboBoxEdit comboBoxEdit:
                    text = comboBoxEdit.ItemFormatter.Format(comboBoxEdit.SelectedItem);
                    break;
                case DateEdit dateEdit:
                    // A null Date gives null text, and so does a null result from formatting.
                    text = dateEdit.Date == null ? null : FormatStringConverter.GetFormattedValue(DateTimeConverter.ConvertToDateFormat(dateEdit.DisplayFormat), dateEdit.Date, null)?.ToString();
                    break;
                case TimeEdit timeEdit:
                    // Without Format, a 24-hour mode shows 14:05 as "14:05", and otherwise as
                    // "2:05 PM". A null Time gives null.
                    text = timeEdit.Time?.ToString(timeEdit.Format ?? (EditorsHelper.GetIs24HourFormat(timeEdit.TimeFormatMode) ? "HH:mm" : "h:mm tt"));
                    break;
                default:
                    // Editors of any other type never get a DisplayText from here.
                    return;
            }
            // DisplayText is read-only to others, so it is written through its property key.
            element.SetValue(EditBase.DisplayTextPropertyKey, text);
        }
        static bool IsMatch(ComboBoxEdit comboBoxEdit, object item, string text) {
            // An item that formats to null is matched as empty text.
            string itemText = comboBoxEdit.ItemFormatter.Format(item) ?? string.Empty;
            StringComparison comparison = comboBoxEdit.FilterComparisonType;
            // With text "pp", the item "Apple" fails under StartsWith, and under any mode but
            // StartsWith and EndsWith it passes, since IndexOf finds it. Empty text passes every
            // mode.
            bool match = comboBoxEdit.FilterMode == FilterMode.StartsWith ? itemText.StartsWith(text, comparison)
                : comboBoxEdit.FilterMode == FilterMode.EndsWith ? itemText.EndsWith(text, comparison)
                : itemText.IndexOf(text, comparison) >= 0;
            // The filter event is sent only for items that passed the text test, and a false
            // result from it drops the item.
            return match && ((IComboBoxEditController)comboBoxEdit).SendFilterItemEvent(item, text);
        }
    }
}
