/*
 * Exercises each editor control through EditorRenderer.Get, which supplies typing, taps, returns,
 * icon clicks and picks, then checks the events, commands and derived properties that follow. Most
 * tests hook handlers that append to one log list, drive input, and compare the whole list at
 * once, so the order of events and commands is checked as well as their presence. The constructor
 * fixes the culture so parsed and formatted numbers and dates compare the same on any machine. The
 * theme test changes ThemeManager, which is shared by every editor, and puts it back in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.Internal;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;
using Xunit;

namespace InaCors.Tests
{
    // The editors share ThemeManager and run with the invariant culture: one at a time.
    [CollectionDefinition("Editors", DisableParallelization = true)]
    public class EditorsCollection { }

    // Each editor as an app uses it, with EditorRenderer playing the platform.
    [Collection("Editors")]
    public class EditorsTests
    {
        /// <summary>
        /// Item type for the combo box test: Name serves as DisplayMember and Code as ValueMember.
        /// </summary>
        public class City
        {
            public string Name { get; set; }
            public int Code { get; set; }
        }

        /// <summary>
        /// Three items whose Code is index plus one, so SelectedValue 3 must resolve to index 2.
        /// </summary>
        internal static readonly City[] Cities =
        {
            new City { Name = "Bandung", Code = 1 }, new City { Name = "Jakarta", Code = 2 }, new City { Name = "Surabaya", Code = 3 }
        };

        public EditorsTests()
        {
            // Runs before every test, since xUnit makes a new instance per test; with the
            // invariant culture "12.50" and "1,234.5 kg" use '.' for decimals and ',' for groups.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void TextEdit_TypesCompletesClicksIconsAndSelects()
        {
            // Prefix and Suffix are not part of DisplayText: only DisplayFormat applies, giving
            // "[abc]" for "abc".
            var edit = new TextEdit { Prefix = "Rp", Suffix = "kg", DisplayFormat = "[{0}]" };
            var r = EditorRenderer.Get(edit);
            var log = new List<string>();
            edit.TextChanged += (s, e) => log.Add("changed " + edit.Text);
            edit.TextChangedCommand = new Command(p => log.Add("command " + p));
            edit.TextChangedCommandParameter = "t";
            edit.Completed += (s, e) => log.Add("completed");
            edit.ReturnCommand = new Command(() => log.Add("return"));
            edit.StartIconClicked += (s, e) => log.Add("start");
            edit.EndIconCommand = new Command(() => log.Add("end"));
            edit.ErrorIconClicked += (s, e) => log.Add("error");

            // The expected log fixes the order: TextChanged before its command with the parameter
            // "t", Completed before ReturnCommand, and each icon click raising only its own event
            // or command.
            r.Type("abc");
            r.Return();
            r.ClickIcon("Start");
            r.ClickIcon("End");
            r.ClickIcon("Error");
            Assert.Equal(new[] { "changed abc", "command t", "completed", "return", "start", "end", "error" }, log);
            Assert.Equal("[abc]", edit.DisplayText);

            // Asking for 5 characters from index 1 of a 3-character text is clamped to length 2,
            // so the selection ends at the text end (1 + 2 = 3).
            edit.SetSelection(1, 5);
            Assert.Equal((1, 2), (edit.SelectionStart, edit.SelectionLength));
            edit.SelectAll();
            Assert.Equal((0, 3), (edit.SelectionStart, edit.SelectionLength));

            // The clear icon empties the text by default; once a ClearIconClicked handler sets
            // Handled, the text is left alone.
            r.ClickIcon("Clear");
            Assert.Equal("", edit.Text);
            edit.Text = "keep";
            edit.ClearIconClicked += (s, e) => e.Handled = true;
            r.ClickIcon("Clear");
            Assert.Equal("keep", edit.Text);
        }

        [Fact]
        public void PasswordEdit_LimitsInputAndCompletes()
        {
            // With LimitInput, typing "secret" keeps only the first four characters, "secr",
            // instead of rejecting the whole input.
            var edit = new PasswordEdit { MaxCharacterCount = 4, MaxCharacterCountOverflowMode = OverflowMode.LimitInput };
            int completed = 0;
            edit.Completed += (s, e) => completed++;
            EditorRenderer.Get(edit).Type("secret");
            EditorRenderer.Get(edit).Return();
            Assert.Equal("secr", edit.Text);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void MultilineEdit_KeepsLinesAndReturnsNewLine()
        {
            var edit = new MultilineEdit();
            string changed = null;
            edit.TextChanged += (s, e) => changed = edit.Text;
            // The newline in typed text survives into Text, and ReturnType stays Default.
            EditorRenderer.Get(edit).Type("line 1\nline 2");
            Assert.Equal("line 1\nline 2", changed);
            Assert.Equal(ReturnType.Default, edit.ReturnType);
        }

        [Fact]
        public void NumericEdit_TypedTextLimitsStepsFormatAndNull()
        {
            // AllowLooping false makes the limits hard stops for the step icons; AllowNullValue
            // lets the clear icon set Value to null.
            var edit = new NumericEdit { MinValue = 0, MaxValue = 100, StepValue = 5, AllowLooping = false, DisplayFormat = "0.00", AllowNullValue = true };
            var r = EditorRenderer.Get(edit);
            int changes = 0;
            edit.ValueChanged += (s, e) => changes++;

            // "12.5" parses with the invariant culture to 12.5, and DisplayFormat "0.00" shows it
            // as "12.50".
            r.Type("12.5");
            Assert.Equal(12.5m, edit.Value);
            Assert.Equal("12.50", edit.DisplayText);
            // Typed 250 is clamped to MaxValue 100, and IncValue at the maximum stays at 100
            // rather than wrapping to 0.
            r.Type("250");
            Assert.Equal(100m, edit.Value);
            r.ClickIcon("IncValue");
            Assert.Equal(100m, edit.Value);
            // DecValue subtracts StepValue: 100 - 5 = 95.
            r.ClickIcon("DecValue");
            Assert.Equal(95m, edit.Value);
            // Values set in code are clamped too: -3 becomes MinValue 0.
            edit.Value = -3;
            Assert.Equal(0m, edit.Value);
            r.ClickIcon("Clear");
            Assert.Null(edit.Value);
            Assert.Equal("", edit.DisplayText);
            // Five changes: 12.5, 100, 95, 0 and null; the IncValue click at 100 changes nothing
            // and so raises no ValueChanged.
            Assert.Equal(5, changes);
        }

        [Fact]
        public void ComboBoxEdit_KeepsSelectionInStepAndFilters()
        {
            // SelectedValue is set before any items exist; assigning ItemsSource later resolves it
            // to index 2.
            var edit = new ComboBoxEdit { DisplayMember = "Name", ValueMember = "Code", SelectedValue = 3 };
            var r = EditorRenderer.Get(edit);
            var selections = new List<object>();
            edit.SelectionChanged += (s, e) => selections.Add(edit.SelectedItem);
            edit.SelectionChangedCommand = new Command(() => selections.Add("command"));

            edit.ItemsSource = Cities;
            Assert.Equal((2, Cities[2], (object)3), (edit.SelectedIndex, edit.SelectedItem, edit.SelectedValue));
            r.Pick(Cities[0]);
            Assert.Equal((0, (object)1, "Bandung"), (edit.SelectedIndex, edit.SelectedValue, edit.DisplayText));
            edit.SelectedIndex = 1;
            Assert.Equal(Cities[1], edit.SelectedItem);
            // Each of the three selection changes (source assignment, pick, index set) raises
            // SelectionChanged and then the command.
            Assert.Equal(new object[] { Cities[2], "command", Cities[0], "command", Cities[1], "command" }, selections);

            edit.IsFilterEnabled = true;
            edit.FilterMode = FilterMode.Contains;
            string searched = null;
            edit.SearchTextChanged += (s, e) => searched = edit.SearchText;
            // Contains matching ignores case: "AR" matches the "ar" in Jakarta only, and typing
            // opens the drop-down.
            r.Type("AR");
            Assert.Equal("AR", searched);
            Assert.Equal(new[] { Cities[1] }, r.FilteredItems.Cast<City>());
            Assert.True(edit.IsDropDownOpen);
        }

        [Fact]
        public void AutoCompleteEdit_ProvidersSuggestAndReportReasons()
        {
            // The provider filters SuggestionsSource by the typed text: "ba" keeps Bali and
            // Bandung and drops Jakarta.
            var edit = new AutoCompleteEdit { ItemsSourceProvider = new FilteredItemsSourceProvider { SuggestionsSource = new[] { "Bali", "Bandung", "Jakarta" } } };
            var r = EditorRenderer.Get(edit);
            var log = new List<string>();
            edit.TextChanged += (s, e) => log.Add(e.Reason.ToString());
            edit.SuggestionChosen += (s, e) => log.Add("chosen " + edit.ChosenSuggestion);
            edit.QuerySubmitted += (s, e) => log.Add("submitted " + edit.Text);

            r.Type("ba");
            Assert.Equal(new[] { "Bali", "Bandung" }, edit.ItemsSource.Cast<string>());
            Assert.True(edit.IsDropDownOpen);
            r.Pick("Bandung");
            r.Return();
            edit.Text = "Jakarta";
            // Each TextChanged carries its cause: typing gives UserInput, a pick gives
            // SuggestionChosen before the SuggestionChosen event, Return submits the chosen text,
            // and setting Text gives ProgrammaticChange.
            Assert.Equal(new[] { "UserInput", "SuggestionChosen", "chosen Bandung", "submitted Bandung", "ProgrammaticChange" }, log);
            Assert.False(edit.IsDropDownOpen);

            // With no provider, typing no longer refilters, so ItemsSource keeps the last
            // suggestions even for "ja".
            edit.ItemsSourceProvider = null;
            r.Type("ja");
            Assert.Equal(new[] { "Bali", "Bandung" }, edit.ItemsSource.Cast<string>());
        }

        [Fact]
        public void DateEdit_PicksWithinLimitsAndFormats()
        {
            var edit = new DateEdit { MinDate = new DateTime(2020, 1, 1), MaxDate = new DateTime(2020, 12, 31), DisplayFormat = "yyyy-MM-dd" };
            var r = EditorRenderer.Get(edit);
            var dates = new List<DateTime?>();
            edit.DateChanged += (s, e) => dates.Add(edit.Date);
            r.ClickIcon("Date");
            Assert.True(edit.IsPickerShown);
            // A pick after MaxDate is clamped to 2020-12-31, and picking closes the picker that
            // the Date icon opened.
            r.Pick(new DateTime(2021, 3, 4));
            Assert.False(edit.IsPickerShown);
            Assert.Equal(new DateTime(2020, 12, 31), edit.Date);
            Assert.Equal("2020-12-31", edit.DisplayText);
            // The standard format "o" still shows only the date part, and a composite "{0:...}"
            // pattern is accepted as well as a bare one.
            edit.DisplayFormat = "o";
            Assert.Equal("2020-12-31", edit.DisplayText);
            edit.DisplayFormat = "{0:yyyy/MM/dd}";
            Assert.Equal("2020/12/31", edit.DisplayText);
            // Changing DisplayFormat only reformats: the one DateChanged is from the pick.
            Assert.Single(dates);
        }

        [Fact]
        public void TimeEdit_Shows12Or24HoursAndKeepsTimeSpan()
        {
            var edit = new TimeEdit { TimeFormatMode = TimeFormatMode.HourFormat12 };
            var r = EditorRenderer.Get(edit);
            int changes = 0;
            edit.TimeChanged += (s, e) => changes++;
            // 14:30 shows as "2:30 PM" in 12-hour mode; switching the mode reformats the same
            // value as "14:30".
            r.Pick(new TimeSpan(14, 30, 0));
            Assert.Equal("2:30 PM", edit.DisplayText);
            edit.TimeFormatMode = TimeFormatMode.HourFormat24;
            Assert.Equal("14:30", edit.DisplayText);
            // Setting Time as a DateTime keeps only its time of day in TimeSpan; the mode switch
            // raised no TimeChanged, so the count is 2.
            edit.Time = new DateTime(2020, 5, 6, 8, 15, 0);
            Assert.Equal(new TimeSpan(8, 15, 0), edit.TimeSpan);
            Assert.Equal("08:15", edit.DisplayText);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void CheckEdit_TapsThroughCheckedUncheckedIndeterminate()
        {
            var edit = new CheckEdit { AllowIndeterminateInput = true };
            var states = new List<bool?>();
            edit.CheckedChanged += (s, e) => states.Add(edit.IsChecked);
            var r = EditorRenderer.Get(edit);
            // With indeterminate input allowed, taps cycle true, null, false.
            r.Tap();
            r.Tap();
            r.Tap();
            // With indeterminate input turned off again, taps only alternate between true and
            // false.
            edit.AllowIndeterminateInput = false;
            r.Tap();
            r.Tap();
            Assert.Equal(new bool?[] { true, null, false, true, false }, states);
        }

        [Fact]
        public void SimpleButton_PressReleaseClickAndCommandCanExecute()
        {
            bool canExecute = false;
            var log = new List<string>();
            // While CanExecute returns false the button is disabled and the first tap logs
            // nothing; ChangeCanExecute re-queries it and enables the button.
            var command = new Command(() => log.Add("command"), () => canExecute);
            var button = new SimpleButton { Text = "Save", Command = command };
            button.Pressed += (s, e) => log.Add("pressed " + button.IsPressed);
            button.Released += (s, e) => log.Add("released " + button.IsPressed);
            button.Clicked += (s, e) => log.Add("clicked");
            var r = EditorRenderer.Get(button);

            r.Tap();
            Assert.False(button.IsEnabled);
            canExecute = true;
            command.ChangeCanExecute();
            r.Tap();
            // IsPressed is true in Pressed and false in Released, and the command runs before
            // Clicked.
            Assert.Equal(new[] { "pressed True", "released False", "command", "clicked" }, log);
        }

        [Fact]
        public void ThemeNameSwitchesEveryStyleAlreadyMade()
        {
            // Styles already read under Light must take Dark colors when ThemeName changes;
            // finally restores Light so later tests see the default theme.
            try
            {
                ThemeManager.ThemeName = "Light";
                var text = new TextEdit();
                var combo = new ComboBoxEdit();
                var check = new CheckEdit();
                var button = new SimpleButton();
                var form = new DataFormView();
                Assert.Equal(Color.FromHex("#FF000000"), text.DefaultThemeStyle.TextColor);
                Assert.Equal(Color.FromHex("#FFFFFFFF"), combo.DefaultThemeStyle.DropDownBackgroundColor);
                Assert.Equal(Color.FromHex("#CC000000"), check.DefaultThemeStyle.LabelColor);
                Assert.Equal(Color.FromHex("#FFF9F9F9"), form.DefaultThemeStyle.GroupHeaderBackgroundColor);

                ThemeManager.ThemeName = "Dark";
                Assert.Equal(Color.FromHex("#FFFFFFFF"), text.DefaultThemeStyle.TextColor);
                Assert.Equal(Color.FromHex("#FF424242"), combo.DefaultThemeStyle.DropDownBackgroundColor);
                Assert.Equal(Color.FromHex("#CCFFFFFF"), check.DefaultThemeStyle.LabelColor);
                Assert.Equal(Color.FromHex("#FFAAAAAA"), button.DefaultThemeStyle.BorderColor);
                Assert.Equal(Color.FromHex("#FF424242"), form.DefaultThemeStyle.GroupHeaderBackgroundColor);
                // An editor made after the switch starts with the Dark style.
                Assert.Equal(Color.FromHex("#FFFFFFFF"), new NumericEdit().DefaultThemeStyle.TextColor);

                // A TextColor set on the editor wins over the theme color in ActualTextColor.
                text.TextColor = Color.Red;
                Assert.Equal(Color.Red, text.DefaultThemeStyle.ActualTextColor);
            }
            finally
            {
                ThemeManager.ThemeName = "Light";
            }
        }

        [Fact]
        public void Helpers_FormatNumbersConvertDatesAndTimes()
        {
            // Two decimals round 12.345 up to 12.35; a custom pattern may carry literal text such
            // as " kg", and null gives an empty string.
            Assert.Equal("12.35", NumericEditFormatter.GetDisplayText(12.345m, 2, null));
            Assert.Equal("1,234.5 kg", NumericEditFormatter.GetDisplayText(1234.5m, "#,##0.0 kg"));
            Assert.Equal("", NumericEditFormatter.GetDisplayText(null, "0"));
            // Standard patterns map to their date-only form ("s" to "yyyy-MM-dd", "F" to "D"); a
            // custom pattern passes through unchanged.
            Assert.Equal("yyyy-MM-dd", DateTimeConverter.ConvertToDateFormat("s"));
            Assert.Equal("D", DateTimeConverter.ConvertToDateFormat("F"));
            Assert.Equal("dd/MM", DateTimeConverter.ConvertToDateFormat("dd/MM"));
            // Hours and minutes come from the DateTime; days and seconds are kept from the old
            // TimeSpan: 9:45 with 2.00:00:07 gives 2.09:45:07.
            Assert.Equal(new TimeSpan(2, 9, 45, 7), DateTimeConverter.TimeSpanFromTime(new DateTime(2020, 1, 1, 9, 45, 0), new TimeSpan(2, 0, 0, 7)));
            // The reverse keeps the date and seconds of the DateTime and takes hours and minutes
            // from the span: 9:45 with 00:00:03 gives 9:45:03; a null span gives null.
            Assert.Equal(new DateTime(2020, 1, 1, 9, 45, 3), DateTimeConverter.TimeFromTimeSpan(new TimeSpan(9, 45, 0), new DateTime(2020, 1, 1, 0, 0, 3)));
            Assert.Null(DateTimeConverter.TimeFromTimeSpan(null, DateTime.Now));
            Assert.True(EditorsHelper.GetIs24HourFormat(TimeFormatMode.HourFormat24));
            Assert.False(EditorsHelper.GetIs24HourFormat(TimeFormatMode.HourFormat12));

            var time = new TimeEdit { Time = new DateTime(2020, 1, 1, 7, 5, 0) };
            // A format set through EditorsHelper before the renderer exists is used once it is
            // attached: 7:05 shows as "07.05".
            EditorsHelper.SetFormat(time, "HH.mm");
            EditorRenderer.Get(time);
            Assert.Equal("07.05", time.DisplayText);
        }
    }
}
