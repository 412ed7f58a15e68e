/*
 * Exercises DataFormView from start to finish. A data object's public properties become items,
 * groups and editors. Edits are typed through each editor's renderer, and validation decides what
 * Commit writes back. The small model classes carry the attributes and error interfaces under
 * test, and the two helpers find an item's editor by field name and type into it. Many tests
 * assign DataObject, type or pick values, then call Validate or Commit and check both the editors'
 * error text and the object's properties, because typed values stay in the form until committed
 * unless CommitMode says otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;
using Xunit;

namespace InaCors.Tests
{
    public class DataFormTests
    {
        /// <summary>
        /// Level's two members become the combo box items; High is index 1, which the first test
        /// checks.
        /// </summary>
        public enum Level { Low, High }

        /// <summary>
        /// Name and Age carry data annotations that validation enforces, Id has no setter so its
        /// item is read-only, and Hidden is excluded from generation, so four items come out.
        /// </summary>
        public class Person
        {
            [Required(ErrorMessage = "Name is required")]
            public string Name { get; set; } = "Ann";
            /// <summary>
            /// LabelText replaces the field name as the caption, and GroupName puts Age and Level
            /// into a "Details" group while Name and Id stay in the default group.
            /// </summary>
            [Range(18, 99, ErrorMessage = "Too young")]
            [DataFormDisplayOptions(GroupName = "Details", LabelText = "Years")]
            public int Age { get; set; } = 30;
            [DataFormDisplayOptions(GroupName = "Details")]
            public Level Level { get; set; } = Level.High;
            public string Id => "P1";
            [DataFormDisplayOptions(SkipAutoGenerating = true)] public string Hidden { get; set; }
        }

        /// <summary>
        /// One property per editor kind; the theory below maps each to the item class generated for
        /// it, and Count shows the attribute turning a string property into a numeric item.
        /// </summary>
        public class Kinds
        {
            public string Text { get; set; }
            public int Number { get; set; }
            public double? Amount { get; set; }
            public DateTime Date { get; set; }
            public TimeSpan Time { get; set; }
            public bool Flag { get; set; }
            public Level Level { get; set; }
            public object Other { get; set; }
            [DataFormNumericEditor(MaxValue = 9)] public string Count { get; set; }
        }

        /// <summary>
        /// Declaration order differs from the expected order: positions sort the items within the
        /// default group, and S and F land in separate named groups.
        /// </summary>
        public class Positions
        {
            /// <summary>
            /// Row 2, place 1: after B, which shares row 2 at place 0.
            /// </summary>
            [DataFormItemPosition(2, 1)] public string C { get; set; }
            [DataFormItemPosition(2, 0)] public string B { get; set; }
            /// <summary>
            /// Has no position, so it ends up after every positioned item.
            /// </summary>
            public string Last { get; set; }
            [DataFormItemPosition(1)] public string A { get; set; }
            [DataFormDisplayOptions(GroupName = "Second")] public string S { get; set; }
            [DataFormDisplayOptions(GroupName = "First")] public string F { get; set; }
        }

        /// <summary>
        /// Reports an error only when Name is "Bad", and it reads the object's own property, so the
        /// error can appear only after the value has been written.
        /// </summary>
        public class DataErrorPerson : IDataErrorInfo
        {
            public string Name { get; set; } = "Bob";
            string IDataErrorInfo.Error => null;
            string IDataErrorInfo.this[string column] => column == "Name" && Name == "Bad" ? "Bad name" : null;
        }

        /// <summary>
        /// GetErrors returns two messages while HasErrors is true; the ErrorsChanged accessors do
        /// nothing, so the event is never raised.
        /// </summary>
        public class NotifyErrorPerson : INotifyDataErrorInfo
        {
            public string Name { get; set; } = "Bob";
            public bool HasErrors => Name == "Bad";
            public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged { add { } remove { } }
            public IEnumerable GetErrors(string propertyName) => HasErrors ? new[] { "First", "Second" } : null;
        }

        /// <summary>
        /// Finds the item by FieldName (First throws if none matches) and casts its InnerEditor to
        /// View so it can be focused or handed to the renderer.
        /// </summary>
        static View Editor(DataFormView form, string name) => (View)form.Items.First(i => i.FieldName == name).InnerEditor;

        /// <summary>
        /// Types through the editor's renderer as a user would, so the editor's own parsing and
        /// commit rules apply instead of a direct property set.
        /// </summary>
        static void TypeText(DataFormView form, string name, string text) => EditorRenderer.Get(Editor(form, name)).Type(text);

        [Fact]
        public void GeneratesItemsGroupsAndEditorsFromDataObject()
        {
            // Records each field name as GeneratePropertyItem fires, to check that the event sees
            // the same items in the same order as Items.
            var generated = new List<string>();
            var form = new DataFormView();
            form.GeneratePropertyItem += (s, e) => generated.Add(e.Item.FieldName);
            form.DataObject = new Person();

            // Hidden is absent because of SkipAutoGenerating; the rest follow declaration order.
            Assert.Equal(new[] { "Name", "Age", "Level", "Id" }, generated);
            Assert.Equal(new[] { "Name", "Age", "Level", "Id" }, form.Items.Select(i => i.FieldName));
            Assert.Equal("Years", form.Items[1].LabelText);
            // Id has only a getter, so its item is read-only and typing "X" leaves "P1" in place.
            Assert.True(form.Items[3].IsReadOnly);
            TypeText(form, "Id", "X");
            Assert.Equal("P1", ((TextEdit)Editor(form, "Id")).Text);
            Assert.Equal(new[] { "<default>", "Details" }, form.VisibleGroups.Select(g => g.GroupName));
            Assert.Equal("Ann", ((TextEdit)Editor(form, "Name")).Text);
            // The numeric editor exposes a decimal, so the int 30 shows as 30m.
            Assert.Equal(30m, ((NumericEdit)Editor(form, "Age")).Value);
            Assert.Equal(1, ((ComboBoxEdit)Editor(form, "Level")).SelectedIndex);

            // A dictionary data object yields one item per key, in insertion order.
            form.DataObject = new Dictionary<string, object> { ["City"] = "Bogor", ["Height"] = 12.5 };
            Assert.Equal(new[] { "City", "Height" }, form.Items.Select(i => i.FieldName));
            Assert.Equal("Bogor", ((TextEdit)Editor(form, "City")).Text);
        }

        [Fact]
        public void ValidatesAndCommitsThroughEditors()
        {
            var person = new Person();
            var form = new DataFormView { DataObject = person };

            // Typed values are held by the form, not by person: GetValue already returns 12m
            // before any Commit.
            TypeText(form, "Name", "");
            TypeText(form, "Age", "12");
            Assert.Equal(12m, form.GetValue("Age"));
            // Validate checks every field and sets each editor's error text: the empty Name fails
            // Required, and 12 fails Range(18, 99).
            Assert.False(form.Validate());
            var name = (TextEdit)Editor(form, "Name");
            Assert.True(name.HasError);
            Assert.Equal("Name is required", name.ErrorText);
            Assert.Equal("Too young", ((EditBase)Editor(form, "Age")).ErrorText);

            // With both fields in error, Commit writes neither, so person keeps Ann and 30.
            form.Commit();
            Assert.Equal("Ann", person.Name);
            Assert.Equal(30, person.Age);

            TypeText(form, "Name", "Cid");
            TypeText(form, "Age", "40");
            EditorRenderer.Get(Editor(form, "Level")).Pick(Level.Low);
            // Validate with a field name checks just that field.
            Assert.True(form.Validate("Name"));
            form.Commit();
            // The successful Commit clears Name's error flag.
            Assert.False(name.HasError);
            Assert.Equal(("Cid", 40, Level.Low), (person.Name, person.Age, person.Level));

            var kinds = new Kinds();
            var dated = new DataFormView { DataObject = kinds };
            EditorRenderer.Get(Editor(dated, "Date")).Pick(new DateTime(2021, 3, 4));
            // Commits under a zone ahead of UTC, so a date shifted during conversion would land on
            // another day; ClearCachedData makes TimeZoneInfo read TZ again.
            Environment.SetEnvironmentVariable("TZ", "Asia/Jakarta");
            TimeZoneInfo.ClearCachedData();
            try
            {
                dated.Commit();
            }
            finally
            {
                // Reset in finally so later tests run in the default zone even if Commit throws.
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }
            Assert.Equal(new DateTime(2021, 3, 4), kinds.Date);
        }

        [Theory]
        [InlineData("Text", typeof(DataFormTextItem))]
        [InlineData("Number", typeof(DataFormNumericItem))]
        [InlineData("Amount", typeof(DataFormNumericItem))]
        [InlineData("Date", typeof(DataFormDateItem))]
        [InlineData("Time", typeof(DataFormTimeItem))]
        [InlineData("Flag", typeof(DataFormSwitchItem))]
        [InlineData("Level", typeof(DataFormComboBoxItem))]
        [InlineData("Other", typeof(DataFormCustomItem))]
        [InlineData("Count", typeof(DataFormNumericItem))]
        public void ItemTypeFollowsPropertyTypeAndAttribute(string field, Type itemType)
        {
            // A fresh form for each case; Single also proves that each field yields exactly one
            // item.
            var form = new DataFormView { DataObject = new Kinds() };
            Assert.IsType(itemType, form.Items.Single(i => i.FieldName == field));
        }

        [Fact]
        public void GroupsAreOrderedByOrderAndItemsByRowThenPlaceInRow()
        {
            var form = new DataFormView();
            // First is registered before DataObject is set, so F's item joins that group, and its
            // Order 200 places it after Second.
            form.RegisterGroup(new DataFormGroup("First") { Order = 200 });
            form.DataObject = new Positions();

            Assert.Equal(new[] { "<default>", "Second", "First" }, form.VisibleGroups.Select(g => g.GroupName));
            // Rows sort first (A on row 1, B and C on row 2), the place within a row breaks the
            // tie (B at 0 before C at 1), and the unpositioned Last comes after them.
            Assert.Equal(new[] { "A", "B", "C", "Last" }, form.GroupToItems["<default>"].Select(i => i.FieldName));
        }

        [Fact]
        public void DataAnnotationsRejectValueBeforeItIsWritten()
        {
            var person = new Person();
            var form = new DataFormView { DataObject = person };
            // Commit runs the data annotations before writing, so the empty name never reaches
            // person and the error shows on the editor.
            TypeText(form, "Name", "");
            form.Commit();
            Assert.Equal("Ann", person.Name);
            Assert.Equal("Name is required", ((EditBase)Editor(form, "Name")).ErrorText);

            // The rejected value stays pending in the form, so the next Commit, with annotations
            // ignored, writes "" through.
            form.IgnoreDataAnnotationValidation = true;
            form.Commit();
            Assert.Equal("", person.Name);
        }

        [Fact]
        public void ValidatePropertyEventRejectsValue()
        {
            var person = new Person();
            var form = new DataFormView { DataObject = person };
            // The handler sees the pending NewValue and vetoes it by setting HasError and
            // ErrorText.
            form.ValidateProperty += (s, e) =>
            {
                if (e.PropertyName == "Name" && (string)e.NewValue == "Zed") { e.HasError = true; e.ErrorText = "No Zed"; }
            };
            TypeText(form, "Name", "Zed");
            Assert.False(form.Validate("Name"));
            Assert.Equal("No Zed", ((EditBase)Editor(form, "Name")).ErrorText);
            // Commit honours the same veto, so person keeps Ann.
            form.Commit();
            Assert.Equal("Ann", person.Name);
        }

        [Fact]
        public void IDataErrorInfoIsCheckedAfterTheValueIsWritten()
        {
            var person = new DataErrorPerson();
            var form = new DataFormView { DataObject = person };
            TypeText(form, "Name", "Bad");
            // Validate passes while "Bad" is only pending, because the IDataErrorInfo indexer
            // reads the object, which still holds Bob.
            Assert.True(form.Validate());
            form.Commit();
            Assert.Equal("Bad", person.Name);
            // After Commit writes "Bad", the indexer's message appears on the editor and the next
            // Validate fails.
            Assert.Equal("Bad name", ((EditBase)Editor(form, "Name")).ErrorText);
            Assert.False(form.Validate());
        }

        [Fact]
        public void INotifyDataErrorInfoErrorsAreJoined()
        {
            var person = new NotifyErrorPerson();
            var form = new DataFormView { DataObject = person };
            TypeText(form, "Name", "Bad");
            form.Commit();
            Assert.Equal("Bad", person.Name);
            // Both messages from GetErrors are joined with Environment.NewLine into one error
            // text.
            Assert.Equal("First" + Environment.NewLine + "Second", ((EditBase)Editor(form, "Name")).ErrorText);
        }

        [Fact]
        public void ValidateFormSeesAllNewValuesAndBlocksFieldsInError()
        {
            var person = new Person();
            var form = new DataFormView { DataObject = person };
            IReadOnlyDictionary<string, object> seen = null;
            // ValidateForm receives all pending values at once and can mark errors per field
            // through Errors.
            form.ValidateForm += (s, e) =>
            {
                seen = e.NewValues;
                // Age arrives as a decimal from the numeric editor, hence the decimal? cast.
                if ((string)e.NewValues["Name"] == "Kid" && (decimal?)e.NewValues["Age"] > 50) { e.HasErrors = true; e.Errors["Name"] = "Kid cannot be old"; }
            };
            TypeText(form, "Name", "Kid");
            TypeText(form, "Age", "60");
            form.Commit();
            // NewValues holds only the editable generated fields: Id (read-only) and Hidden (not
            // generated) are absent.
            Assert.Equal(new[] { "Name", "Age", "Level" }, seen.Keys);
            // Only Name, the field in error, is blocked; Age 60 is still written.
            Assert.Equal(("Ann", 60), (person.Name, person.Age));
            Assert.Equal("Kid cannot be old", ((EditBase)Editor(form, "Name")).ErrorText);
        }

        [Fact]
        public void CommitModePropertyChangedWritesAsTheUserTypes()
        {
            var person = new Person();
            // PropertyChanged writes each typed value at once, with no Commit call.
            var form = new DataFormView { DataObject = person, CommitMode = CommitMode.PropertyChanged };
            TypeText(form, "Name", "Eve");
            Assert.Equal("Eve", person.Name);
        }

        [Fact]
        public void CommitModeLostFocusWritesWhenTheEditorLosesFocus()
        {
            var person = new Person();
            var form = new DataFormView { DataObject = person, CommitMode = CommitMode.LostFocus };
            // With LostFocus nothing is written while typing; Focus followed by Unfocus triggers
            // the write.
            TypeText(form, "Name", "Eve");
            Assert.Equal("Ann", person.Name);
            Editor(form, "Name").Focus();
            Editor(form, "Name").Unfocus();
            Assert.Equal("Eve", person.Name);
        }

        [Fact]
        public void ValidationModePropertyChangedShowsErrorsWithoutWriting()
        {
            var person = new Person();
            // ValidationMode only governs when errors appear: the empty name is flagged at once,
            // while nothing is written to person.
            var form = new DataFormView { DataObject = person, ValidationMode = CommitMode.PropertyChanged };
            TypeText(form, "Name", "");
            Assert.Equal("Name is required", ((EditBase)Editor(form, "Name")).ErrorText);
            Assert.Equal("Ann", person.Name);
        }
    }
}
