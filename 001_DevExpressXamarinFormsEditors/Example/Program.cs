/*
 * Each block creates an editor, feeds it simulated user input through EditorRenderer (typing,
 * return, icon clicks, picks, taps) and prints the resulting Text, Value or DisplayText. The async
 * autocomplete block pumps the main-thread queue by hand until results appear. The data form steps
 * run in DataFormExample, and the last lines print a themed colour before and after switching
 * ThemeManager to the Dark theme.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;

namespace Example {
    class City {
        public string Name { get; set; }
        public int Code { get; set; }
    }
    static class Program {
        /// <summary>
        /// Formats a colour as #AARRGGBB by scaling each 0..1 channel to 0..255. Math.Round uses
        /// its default round-half-to-even, so a channel of 0.5 gives 127.5, which rounds to 128 and
        /// prints as 80.
        /// </summary>
        static string Hex(Color c) {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)Math.Round(c.A * 255), (int)Math.Round(c.R * 255), (int)Math.Round(c.G * 255), (int)Math.Round(c.B * 255));
        }
        static void Main() {
            // Invariant culture fixes the decimal separator and the date text, so 7.5 is typed and
            // printed the same way whatever the machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Initializer.Init();

            var text = new TextEdit { LabelText = "Name", Prefix = "Mr.", DisplayFormat = "<{0}>" };
            text.Completed += (s, e) => Console.WriteLine("TextEdit: completed with '" + text.Text + "'");
            EditorRenderer.Get(text).Type("John");
            EditorRenderer.Get(text).Return();
            Console.WriteLine("TextEdit: Text='" + text.Text + "' DisplayText='" + text.DisplayText + "'");

            var password = new PasswordEdit();
            EditorRenderer.Get(password).Type("secret");
            Console.WriteLine("PasswordEdit: Text='" + password.Text + "'");

            // Typing 7.5 and then clicking the increment icon, with MaxValue 10 and looping off,
            // tests the upper bound. The later assignment of 42 shows how a value set from code
            // relates to MaxValue.
            var numeric = new NumericEdit { MinValue = 0, MaxValue = 10, AllowLooping = false, DisplayFormat = "0.00 kg" };
            EditorRenderer.Get(numeric).Type("7.5");
            EditorRenderer.Get(numeric).ClickIcon("IncValue");
            Console.WriteLine("NumericEdit: typed 7.5, up -> Value=" + numeric.Value + " DisplayText='" + numeric.DisplayText + "'");
            numeric.Value = 42;
            Console.WriteLine("NumericEdit: set 42 -> Value=" + numeric.Value + " (MaxValue 10)");

            // SelectedValue is set before ItemsSource exists, so the next print shows whether the
            // value 3 is matched to the City whose Code is 3 once the items arrive.
            var combo = new ComboBoxEdit { DisplayMember = "Name", ValueMember = "Code", SelectedValue = 3 };
            combo.ItemsSource = new[] { new City { Name = "Bandung", Code = 1 }, new City { Name = "Jakarta", Code = 2 }, new City { Name = "Surabaya", Code = 3 } };
            Console.WriteLine("ComboBoxEdit: SelectedValue=3 set before items -> SelectedIndex=" + combo.SelectedIndex + " SelectedItem=" + ((City)combo.SelectedItem).Name);
            EditorRenderer.Get(combo).Pick(((City[])combo.ItemsSource)[1]);
            Console.WriteLine("ComboBoxEdit: picked -> SelectedValue=" + combo.SelectedValue + " DisplayText='" + combo.DisplayText + "'");

            var cities = new AutoCompleteEdit { ItemsSourceProvider = new FilteredItemsSourceProvider { SuggestionsSource = new[] { "Bali", "Bandung", "Jakarta" } } };
            EditorRenderer.Get(cities).Type("ba");
            Console.WriteLine("AutoCompleteEdit: typed 'ba' -> " + string.Join(", ", cities.ItemsSource.Cast<string>()));
            var provider = new AsyncItemsSourceProvider();
            // Each request returns two suggestions built from the typed text, so typing 'ja'
            // yields ja1 and ja2.
            provider.SuggestionsRequested += (s, e) => e.Request = () => new[] { e.Text + "1", e.Text + "2" };
            var suggest = new AutoCompleteEdit { ItemsSourceProvider = provider };
            EditorRenderer.Get(suggest).Type("ja");
            // the main loop: runs what is queued for the main thread until the suggestions are shown
            while(suggest.ItemsSource == null) {
                Thread.Sleep(50);
                Device.RunQueuedActions();
            }
            Console.WriteLine("AutoCompleteEdit: typed 'ja', async -> " + string.Join(", ", suggest.ItemsSource.Cast<string>()) + " IsLoadingInProgress=" + suggest.IsLoadingInProgress);

            var date = new DateEdit { DisplayFormat = "{0:yyyy-MM-dd}" };
            EditorRenderer.Get(date).Pick(new DateTime(2020, 8, 17));
            var time = new TimeEdit { TimeFormatMode = TimeFormatMode.HourFormat12 };
            EditorRenderer.Get(time).Pick(new TimeSpan(14, 30, 0));
            Console.WriteLine("DateEdit: '" + date.DisplayText + "'  TimeEdit: '" + time.DisplayText + "' TimeSpan=" + time.TimeSpan);

            // With indeterminate input allowed, the two taps step IsChecked through its nullable
            // states, and a null value is printed as indeterminate.
            var check = new CheckEdit { AllowIndeterminateInput = true };
            EditorRenderer.Get(check).Tap();
            Console.Write("CheckEdit: " + check.IsChecked);
            EditorRenderer.Get(check).Tap();
            Console.WriteLine(" -> " + (check.IsChecked?.ToString() ?? "indeterminate"));

            // Both a Command and a Clicked handler are attached, so one tap shows which of them
            // run.
            var button = new SimpleButton { Text = "Save", Command = new Command(() => Console.WriteLine("SimpleButton: command executed")) };
            button.Clicked += (s, e) => Console.WriteLine("SimpleButton: clicked");
            EditorRenderer.Get(button).Tap();

            DataFormExample.Run();

            Console.WriteLine("Theme " + ThemeManager.ThemeName + ": TextEdit text colour " + Hex(text.DefaultThemeStyle.TextColor));
            // This setter restyles only elements registered with ThemeManager.Initialize. The
            // second print reads the same instances after the switch.
            ThemeManager.ThemeName = "Dark";
            Console.WriteLine("Theme " + ThemeManager.ThemeName + ": TextEdit text colour " + Hex(text.DefaultThemeStyle.TextColor)
                + ", CheckEdit label colour " + Hex(check.DefaultThemeStyle.LabelColor));
        }
    }
}
