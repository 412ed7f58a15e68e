/*
 * Filters a suggestion collection against the text a user types into an AutoCompleteEdit, hands
 * the matching items to the editor as its ItemsSource and opens the drop-down. When
 * SuggestionsSource changes it is kept as-is if it is an IList, otherwise copied into a list. The
 * member names to test are parsed lazily on the first user edit and reset whenever FilterMembers
 * changes. An item matches when any listed member's value, as a string, starts with, contains or
 * ends with the typed text under FilterComparisonType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Utils.Helpers;
using DevExpress.XamarinForms.Core.Utils.Internal;
using Xamarin.Forms;


namespace DevExpress.XamarinForms.Editors {
    public class FilteredItemsSourceProvider : ItemsSourceProviderBase {
        static readonly BindableRegistrar<FilteredItemsSourceProvider> registrar = BindableRegistrar.New<FilteredItemsSourceProvider>();
        public static readonly BindableProperty FilterModeProperty = registrar.Create<FilterMode>(x => x.FilterMode).WithDefaultValue(FilterMode.StartsWith).AsProperty();
        public static readonly BindableProperty FilterComparisonTypeProperty = registrar.Create<StringComparison>(x => x.FilterComparisonType).WithDefaultValue(System.StringComparison.CurrentCultureIgnoreCase).AsProperty();
        public static readonly BindableProperty FilterMembersProperty = registrar.Create<string>(x => x.FilterMembers).WhenChanged(x => x.OnFilterMembersChanged()).AsProperty();
        public static readonly BindableProperty SuggestionsSourceProperty = registrar.Create<IEnumerable>(x => x.SuggestionsSource).WhenChanged(x => x.OnItemsSourceChanged()).AsProperty();

        /// <summary>
        /// Cached split of FilterMembers; null means not yet parsed. An empty-string entry means
        /// the item itself is converted to a string and tested.
        /// </summary>
        string[] filterProperties;

        IList ItemsSourceInternal { get; set; }

        public FilterMode FilterMode {
            get { return (FilterMode)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }
        public StringComparison FilterComparisonType {
            get { return (StringComparison)GetValue(FilterComparisonTypeProperty); }
            set { SetValue(FilterComparisonTypeProperty, value); }
        }
        public string FilterMembers {
            get { return (string)GetValue(FilterMembersProperty); }
            set { SetValue(FilterMembersProperty, value); }
        }
        public IEnumerable SuggestionsSource {
            get { return (IEnumerable)GetValue(SuggestionsSourceProperty); }
            set { SetValue(SuggestionsSourceProperty, value); }
        }

        public FilteredItemsSourceProvider() {
            ItemsSourceInternal = new List<object>();
        }

        protected override void OnEditorSet() {
            base.OnEditorSet();
            // The loading state is put under manual control and cleared, because this provider
            // sets ItemsSource itself on each edit.
            Editor.LoadingProgressMode = LoadingProgressMode.Manual;
            Editor.IsLoadingInProgress = false;
        }
        protected override void OnEditorTextChanged(object sender, AutoCompleteEditTextChangedEventArgs e) {
            // Clearing the text only closes the drop-down; ItemsSource keeps its last filtered
            // list.
            if (string.IsNullOrEmpty(Editor.Text)) {
                if (Editor.IsDropDownOpen)
                    Editor.IsDropDownOpen = false;
                return;
            }
            // Text changes for other reasons, and an empty source, leave the current ItemsSource
            // untouched.
            if (e.Reason != AutoCompleteEditTextChangeReason.UserInput || ItemsSourceInternal.Count == 0)
                return;

            if (filterProperties == null) {
                if (!string.IsNullOrEmpty(FilterMembers))
                    filterProperties = FilterMembers.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                // Falls back to the editor's DisplayMember, or else to a single empty name, which
                // tests the whole item.
                if (filterProperties == null || filterProperties.Length == 0) {
                    if (!string.IsNullOrEmpty(Editor.DisplayMember))
                        filterProperties = new string[] { Editor.DisplayMember };
                    else
                        filterProperties = new string[] { string.Empty };
                }
            }

            // Each edit filters the full ItemsSourceInternal, not the previous result, so deleting
            // characters widens the list again; a new list is assigned every time.
            Editor.ItemsSource = ItemsSourceInternal.Cast<object>().Where(GetFilterPredicate(Editor.Text)).ToList();

            Editor.IsDropDownOpen = true;
        }
        protected override void OnEditorQuerySubmitted(object sender, EventArgs e) {
            if (Editor.IsDropDownOpen)
                Editor.IsDropDownOpen = false;
        }

        void OnItemsSourceChanged() {
            ItemsSourceInternal = null;

            if (SuggestionsSource == null) {
                ItemsSourceInternal = new List<object>();
            }
            else if (SuggestionsSource is IList list) {
                ItemsSourceInternal = list;
            }
            else {
                ItemsSourceInternal = SuggestionsSource.Cast<object>().ToList();
            }
        }
        void OnFilterMembersChanged() {
            // Forces the next user edit to reparse FilterMembers.
            filterProperties = null;
        }
        Func<object, bool> GetFilterPredicate(string filterText) {
            switch (FilterMode) {
            case FilterMode.StartsWith:
                return (obj) => AnyPropertyStartsWith(obj, filterText);
            case FilterMode.Contains:
                return (obj) => AnyPropertyContains(obj, filterText);
            case FilterMode.EndsWith:
                return (obj) => AnyPropertyEndsWith(obj, filterText);
            // Any other FilterMode value lets every item through.
            default:
                return (obj) => true;
            }
        }
        bool AnyPropertyStartsWith(object item, string filterText) {
            for(int i = 0; i < filterProperties.Length; ++i) {
                if(GetPropertyValueAsString(item, filterProperties[i]).StartsWith(filterText, FilterComparisonType))
                    return true;
            }
            return false;
        }
        bool AnyPropertyContains(object item, string filterText) {
            for(int i = 0; i < filterProperties.Length; ++i) {
                // For example, "ar" in "Mark" gives index 1, a match; -1 means no match.
                if(GetPropertyValueAsString(item, filterProperties[i]).IndexOf(filterText, FilterComparisonType) >= 0)
                    return true;
            }
            return false;
        }
        bool AnyPropertyEndsWith(object item, string filterText) {
            for(int i = 0; i < filterProperties.Length; ++i) {
                if(GetPropertyValueAsString(item, filterProperties[i]).EndsWith(filterText, FilterComparisonType))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// An empty name tests the item itself. A failed reflection lookup or a null value yields
        /// an empty string, which never matches, because the filter text is never empty when
        /// predicates run.
        /// </summary>
        string GetPropertyValueAsString(object item, string propertyName) {
            object value = null;
            if(string.IsNullOrEmpty(propertyName)) {
                value = item;
            }
            else {
                try {
                    value = ReflectionUtils.GetPropertyValue(item, propertyName);
                }
                catch { }
            }
            // Values are formatted with the current UI culture, so numbers and dates are matched
            // as they would be displayed.
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentUICulture);
        }
    }
}
