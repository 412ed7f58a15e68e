/*
 * Each test builds an editor or helper directly, drives it through its properties or its renderer,
 * and asserts the resulting value, selection or item list. The asynchronous tests pump MainLoop
 * themselves until suggestions appear. The constructor fixes the culture before every test, and
 * the shared Cities array supplies the items that the combo box and filter tests match against.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;
using Xunit;

namespace InaCors.Tests
{
    // The rules the numeric, combo box and auto-complete editors rest on: NumericEditManager's parsing and limits, the combo box's pending selection,
    // the filter modes, and AsyncItemsSourceProvider's threshold, delay and cancellation.
    [Collection("Editors")]
    public class EditorRulesTests
    {
        /// <summary>
        /// Reuses the city list from EditorsTests, so the expected filter results name the same
        /// items.
        /// </summary>
        static readonly EditorsTests.City[] Cities = EditorsTests.Cities;

        public EditorRulesTests()
        {
            // xUnit creates the class anew for each test, so every test parses under the invariant
            // culture, where "." is the decimal separator for "12.5".
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void NumericEditManager_ParsesTypedTextAndRejectsWhatIsNoNumber()
        {
            var manager = new NumericEditManager();
            manager.Text = "12.5";
            Assert.Equal(12.5m, manager.Value);
            // Text that is not a number is rejected: value and text both stay at 12.5.
            manager.Text = "12.5x";
            Assert.Equal((12.5m, "12.5"), (manager.Value.Value, manager.Text));
            // A trailing separator is allowed while typing; the text keeps "7." and the value is
            // 7.
            manager.Text = "7.";
            Assert.Equal((7m, "7."), (manager.Value.Value, manager.Text));
            // Clearing the text gives 0, or null once AllowNullValue is set.
            manager.Text = "";
            Assert.Equal(0m, manager.Value);
            manager.AllowNullValue = true;
            manager.Text = "3";
            manager.Text = "";
            Assert.Null(manager.Value);
        }

        [Fact]
        public void NumericEditManager_KeepsValueWithinLimitsLoopsAndRoundsSteps()
        {
            var manager = new NumericEditManager { MinValue = 0, MaxValue = 10 };
            // Typed text above MaxValue is clamped and the text rewritten to "10"; setting Value
            // below MinValue clamps it to 0 in the same way.
            manager.Text = "15";
            Assert.Equal((10m, "10"), (manager.Value.Value, manager.Text));
            manager.Value = -1;
            Assert.Equal(0m, manager.Value);
            // With looping, 0 + 11 passes MaxValue 10 and wraps to 0, and 0 - 1 falls below
            // MinValue and wraps to 10.
            manager.AllowLooping = true;
            manager.IncreaseValue(11, -1);
            Assert.Equal(0m, manager.Value);
            manager.DecreaseValue(1, -1);
            Assert.Equal(10m, manager.Value);
            manager.AllowLooping = false;
            manager.Value = 1;
            // The second argument rounds the result: 1 + 0.125 = 1.125 becomes 1.13 at two
            // decimals, so the midpoint rounds away from zero.
            manager.IncreaseValue(0.125m, 2);
            Assert.Equal(1.13m, manager.Value);
            // Setting MaxValue below MinValue swaps the limits to -5 and 0, and the value 1.13 is
            // clamped to the new maximum of 0.
            manager.MaxValue = -5;
            Assert.Equal((-5m, 0m, 0m), (manager.MinValue, manager.MaxValue, manager.Value.Value));
        }

        [Fact]
        public void ComboBoxEdit_AppliesSelectionSetBeforeItsItems()
        {
            // A selection set before ItemsSource is kept pending and resolved once items arrive,
            // whether it was given by index, by item or by value.
            var byIndex = new ComboBoxEdit { SelectedIndex = 1 };
            byIndex.ItemsSource = new[] { "a", "b", "c" };
            Assert.Equal(("b", (object)"b"), (byIndex.SelectedItem, byIndex.SelectedValue));

            var byItem = new ComboBoxEdit { SelectedItem = "c" };
            byItem.ItemsSource = new List<string> { "a", "b", "c" };
            Assert.Equal(2, byItem.SelectedIndex);

            var byValue = new ComboBoxEdit { SelectedValue = "a" };
            byValue.ItemsSource = new[] { "a", "b" };
            Assert.Equal((0, (object)"a"), (byValue.SelectedIndex, byValue.SelectedItem));

            // Index 4 is out of range for two items, so nothing is selected, yet the pending index
            // is kept and picks "e" once five items arrive.
            var beyond = new ComboBoxEdit { SelectedIndex = 4 };
            beyond.ItemsSource = new[] { "a", "b" };
            Assert.Null(beyond.SelectedItem);
            beyond.ItemsSource = new[] { "a", "b", "c", "d", "e" };
            Assert.Equal("e", beyond.SelectedItem);
            // -1 clears both SelectedItem and SelectedValue.
            beyond.SelectedIndex = -1;
            Assert.Equal((null, null), (beyond.SelectedItem, beyond.SelectedValue));

            // SelectedValue 2 cannot match until ValueMember names Code; setting ValueMember then
            // selects Cities[1], whose Code is 2.
            var waitsForMember = new ComboBoxEdit { ItemsSource = Cities, SelectedValue = 2 };
            Assert.Equal(-1, waitsForMember.SelectedIndex);
            waitsForMember.ValueMember = "Code";
            Assert.Equal((1, Cities[1]), (waitsForMember.SelectedIndex, waitsForMember.SelectedItem));
        }

        [Theory]
        [InlineData(FilterMode.StartsWith, StringComparison.CurrentCultureIgnoreCase, "Name", "ja", "Jakarta")]
        [InlineData(FilterMode.Contains, StringComparison.CurrentCultureIgnoreCase, "Name", "BA", "Bandung Surabaya")]
        [InlineData(FilterMode.EndsWith, StringComparison.CurrentCultureIgnoreCase, "Name", "NG", "Bandung")]
        [InlineData(FilterMode.Contains, StringComparison.Ordinal, "Name, Code", "3", "Surabaya")]
        public void FilteredItemsSourceProvider_FiltersByModeComparisonAndMembers(FilterMode mode, StringComparison comparison, string members, string text, string expected)
        {
            // FilterMembers is a comma-separated list; in the last case the text "3" is matched
            // ordinally against both Name and Code, and only Surabaya matches.
            var provider = new FilteredItemsSourceProvider { SuggestionsSource = Cities, FilterMode = mode, FilterComparisonType = comparison, FilterMembers = members };
            var edit = new AutoCompleteEdit { ItemsSourceProvider = provider };
            EditorRenderer.Get(edit).Type(text);
            // Matches are joined in source order, so "Bandung Surabaya" also checks the order.
            Assert.Equal(expected, string.Join(" ", edit.ItemsSource.Cast<EditorsTests.City>().Select(c => c.Name)));
        }

        [Fact]
        public void ComboBoxEdit_FiltersByModeAndFilterItemsEvent()
        {
            var edit = new ComboBoxEdit { ItemsSource = Cities, DisplayMember = "Name", IsFilterEnabled = true, FilterMode = FilterMode.EndsWith };
            var r = EditorRenderer.Get(edit);
            // EndsWith "A" with filtering enabled keeps Cities[1] and Cities[2].
            r.Type("A");
            Assert.Equal(new[] { Cities[1], Cities[2] }, r.FilteredItems.Cast<EditorsTests.City>());
            // Once FilterItems is attached, its IsItemMatch decides: the empty text would match
            // everything, but the handler drops the city whose Code is 2.
            edit.FilterItems += (s, e) => e.IsItemMatch = ((EditorsTests.City)e.Item).Code != 2;
            edit.FilterMode = FilterMode.StartsWith;
            r.Type("");
            Assert.Equal(new[] { Cities[0], Cities[2] }, r.FilteredItems.Cast<EditorsTests.City>());
        }

        // The main loop: runs the actions queued for the main thread until the suggestions are shown.
        static bool ShowSuggestions(AutoCompleteEdit edit) => SpinWait.SpinUntil(() =>
        {
            // Sleeping between passes gives the delay timer and the background request time to
            // queue their results; SpinUntil gives up after 5000 ms and returns false.
            Thread.Sleep(50);
            MainLoop.Run();
            return edit.ItemsSource != null;
        }, 5000);

        [Fact]
        public void AsyncItemsSourceProvider_AsksOnlyFromTheThresholdAndAfterTheDelay()
        {
            var requests = new List<string>();
            bool offMainThread = false;
            var provider = new AsyncItemsSourceProvider { CharacterCountThreshold = 3, RequestDelay = 100 };
            provider.SuggestionsRequested += (s, e) =>
            {
                // Records whether the event ever runs off the main thread; the assert below
                // expects that it never does.
                offMainThread |= !MainLoop.OnMainThread;
                lock (requests)
                    requests.Add(e.Text);
                // The Request delegate does the lookup; "fail" throws, to test how a failed
                // request is handled.
                e.Request = () => e.Text == "fail" ? throw new InvalidOperationException() : new[] { e.Text };
            };
            var edit = new AutoCompleteEdit { ItemsSourceProvider = provider };
            var r = EditorRenderer.Get(edit);
            // Two characters are below CharacterCountThreshold 3, so no request is made even after
            // 300 ms, well past the 100 ms delay.
            r.Type("ab");
            Thread.Sleep(300);
            Assert.Empty(requests);
            // "abc" and "abcd" are typed within the delay, so only the last text is requested.
            r.Type("abc");
            r.Type("abcd");
            Assert.True(ShowSuggestions(edit));
            Assert.Equal(new[] { "abcd" }, requests);
            Assert.False(edit.IsLoadingInProgress);
            Assert.False(offMainThread);

            // Cleared so that ShowSuggestions can succeed only on new results.
            edit.ItemsSource = null;
            // A throwing request shows no suggestions, so ShowSuggestions times out, and the
            // loading flag is still cleared.
            r.Type("fail");
            Assert.False(ShowSuggestions(edit));
            Assert.False(edit.IsLoadingInProgress);
        }

        [Fact]
        public void AsyncItemsSourceProvider_CancelsTheRunningRequestWhenTextChanges()
        {
            // gate holds the first request inside its delegate, and firstStarted and firstDone
            // report when it enters and when it leaves.
            var gate = new ManualResetEventSlim();
            var firstStarted = new ManualResetEventSlim();
            var firstDone = new ManualResetEventSlim();
            var tokens = new List<CancellationToken>();
            var provider = new AsyncItemsSourceProvider();
            provider.SuggestionsRequested += (s, e) =>
            {
                tokens.Add(e.CancellationToken);
                // Copied to a local so each delegate keeps its own text.
                string text = e.Text;
                e.Request = () =>
                {
                    if (text == "a")
                    {
                        firstStarted.Set();
                        // Blocks the "a" request so the second text arrives while it is still
                        // running.
                        gate.Wait(5000);
                        firstDone.Set();
                    }
                    return new[] { text + "!" };
                };
            };
            var edit = new AutoCompleteEdit { ItemsSourceProvider = provider };
            var r = EditorRenderer.Get(edit);
            r.Type("a");
            Assert.True(firstStarted.Wait(5000));
            // Typing "ab" cancels the running "a" request and starts a new one, whose result is
            // shown.
            r.Type("ab");
            Assert.True(ShowSuggestions(edit));
            // Releasing the gate lets the cancelled request return "a!"; pumping the main loop
            // afterwards shows that this late result does not replace "ab!".
            gate.Set();
            Assert.True(firstDone.Wait(5000));
            Thread.Sleep(200);
            MainLoop.Run();
            Assert.Equal(new[] { "ab!" }, edit.ItemsSource.Cast<string>());
            // The first token was cancelled and the second was left alone.
            Assert.True(tokens[0].IsCancellationRequested);
            Assert.False(tokens[1].IsCancellationRequested);
            Assert.False(edit.IsLoadingInProgress);
        }
    }
}
