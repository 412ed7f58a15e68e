/*
 * Keeps the selection of a combo box editor in sync across three bindable properties:
 * SelectedIndex, SelectedItem and SelectedValue. Setting any one of them runs its change handler,
 * which looks the selection up in CollectionWrapper and writes the other two through
 * SetValueFromRenderer. A selection that cannot be resolved yet, because the index is out of range
 * or the item or value is not in the collection, is kept in a pending field. It is reapplied when
 * ItemsSource or ValueMember changes. A resolved change raises SelectionChanged and runs
 * SelectionChangedCommand. The editor also forwards search text changes, drop-down and drop-up
 * icon changes, and per-item filter checks.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Utils.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// Editor with one selection, exposed as an index, an item and a value; when ValueMember is
    /// set, the value is that member of the selected item.
    /// </summary>
    public class ComboBoxEdit : ItemsEditBase, IComboBoxEditController {
        private ComboBoxEditStyle defaultThemeStyle;
        /// <summary>
        /// Holds a SelectedValue that matched no item; cleared once it resolves or the selection is
        /// set to nothing.
        /// </summary>
        private object pendingSelectedValue;
        /// <summary>
        /// Holds a SelectedItem that was not found in the collection; it is retried each time a
        /// non-null ItemsSource is assigned.
        /// </summary>
        private object pendingSelectedItem;

        private static readonly BindableRegistrar<ComboBoxEdit> builder = BindableRegistrar.New<ComboBoxEdit>();

        /// <summary>
        /// Read-only to outside callers: only this assembly can set SearchText through the key, and
        /// every change raises SearchTextChanged and runs SearchTextChangedCommand.
        /// </summary>
        internal static readonly BindablePropertyKey SearchTextPropertyKey = BindingUtils.Instance.CreateBindablePropertyReadOnly((ComboBoxEdit t) => t.SearchText, null, BindingMode.OneWay, null, delegate (BindableObject b, object o, object n) {
            ((ComboBoxEdit)b).OnSearchTextChanged();
        }, null);

        public static readonly BindableProperty SearchTextProperty = SearchTextPropertyKey.BindableProperty;

        public static readonly BindableProperty ValueMemberProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.ValueMember, null, BindingMode.OneWay, null, delegate (BindableObject b, object o, object n) {
            ((ComboBoxEdit)b).OnValueMemberChanged();
        }, null, null, null);

        public static readonly BindableProperty SelectedItemProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.SelectedItem, null, BindingMode.TwoWay, null, delegate (BindableObject b, object o, object n) {
            ((ComboBoxEdit)b).OnSelectedItemChanged();
        }, null, null, null);

        public static readonly BindableProperty SelectedValueProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.SelectedValue, null, BindingMode.TwoWay, null, delegate (BindableObject b, object o, object n) {
            ((ComboBoxEdit)b).OnSelectedValueChanged();
        }, null, null, null);

        /// <summary>
        /// -1 means no selection, and the handlers test for it directly, so the default keeps a new
        /// editor unselected.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.SelectedIndex, -1, BindingMode.TwoWay, null, delegate (BindableObject b, object o, object n) {
            ((ComboBoxEdit)b).OnSelectedIndexChanged();
        }, null, null, null);

        public static readonly BindableProperty IsDropDownIconVisibleProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.IsDropDownIconVisible,
            true, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty DropDownIconColorProperty = BindableRegistrar<ComboBoxEdit>.Register(t => t.DropDownIconColor)
                .WithDefaultValue(new Color(double.NaN))
                .AsProperty();

        public static readonly BindableProperty DropDownIconProperty = builder.Create(t => t.DropDownIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnDropDownIconPropertyChanged)).AsProperty();

        public static readonly BindableProperty DropUpIconProperty = builder.Create(t => t.DropUpIcon).WithDefaultValue(null)
            .WhenChanged((e, o, n) => e.OnIconChanged(o, n, e.OnDropUpIconPropertyChanged)).AsProperty();

        public static readonly BindableProperty IsFilterEnabledProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.IsFilterEnabled,
            false, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty FilterModeProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.FilterMode,
            FilterMode.StartsWith, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty FilterComparisonTypeProperty = BindingUtils.Instance.CreateBindableProperty((ComboBoxEdit t) => t.FilterComparisonType,
            StringComparison.CurrentCultureIgnoreCase, BindingMode.OneWay, null, null, null, null, null);

        /// <summary>
        /// One instance is reused for every filter call, so a handler must not keep a reference to
        /// it after returning.
        /// </summary>
        readonly FilterItemsEventArgs filterItemsEventArgs = new FilterItemsEventArgs();

        public static readonly BindableProperty SearchTextChangedCommandProperty = BindableRegistrar<ComboBoxEdit>
            .Register(t => t.SearchTextChangedCommand)
            .AsProperty();

        public static readonly BindableProperty SearchTextChangedCommandParameterProperty = BindableRegistrar<ComboBoxEdit>
            .Register(t => t.SearchTextChangedCommandParameter)
            .AsProperty();

        public static readonly BindableProperty SelectionChangedCommandProperty = BindableRegistrar<ComboBoxEdit>
            .Register(t => t.SelectionChangedCommand)
            .AsProperty();

        public static readonly BindableProperty SelectionChangedCommandParameterProperty = BindableRegistrar<ComboBoxEdit>
            .Register(t => t.SelectionChangedCommandParameter)
            .AsProperty();


        /// <summary>
        /// Guards the three selection handlers, so the writes one handler makes to the other two
        /// properties do not start another round of synchronization.
        /// </summary>
        internal Locker PropertyLocker { get; } = new Locker();

        public string SearchText {
            get { return (string)GetValue(SearchTextPropertyKey.BindableProperty); }
            internal set { SetValue(SearchTextPropertyKey, value); }
        }

        public string ValueMember {
            get { return (string)GetValue(ValueMemberProperty); }
            set { SetValue(ValueMemberProperty, value); }
        }

        public object SelectedItem {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public object SelectedValue {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        /// <summary>
        /// Holds an index that was outside the collection when it was set; -1 means nothing is
        /// pending.
        /// </summary>
        int pendingSelectedIndex = -1;
        public int SelectedIndex {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public bool IsDropDownIconVisible {
            get { return (bool)GetValue(IsDropDownIconVisibleProperty); }
            set { SetValue(IsDropDownIconVisibleProperty, value); }
        }

        public Color DropDownIconColor {
            get { return (Color)GetValue(DropDownIconColorProperty); }
            set { SetValue(DropDownIconColorProperty, value); }
        }

        public ImageSource DropDownIcon {
            get { return (ImageSource)GetValue(DropDownIconProperty); }
            set { SetValue(DropDownIconProperty, value); }
        }

        public ImageSource DropUpIcon {
            get { return (ImageSource)GetValue(DropUpIconProperty); }
            set { SetValue(DropUpIconProperty, value); }
        }

        public bool IsFilterEnabled {
            get { return (bool)GetValue(IsFilterEnabledProperty); }
            set { SetValue(IsFilterEnabledProperty, value); }
        }

        public FilterMode FilterMode {
            get { return (FilterMode)GetValue(FilterModeProperty); }
            set { SetValue(FilterModeProperty, value); }
        }

        public StringComparison FilterComparisonType {
            get { return (StringComparison)GetValue(FilterComparisonTypeProperty); }
            set { SetValue(FilterComparisonTypeProperty, value); }
        }

        public ICommand SearchTextChangedCommand {
            get { return (ICommand)GetValue(SearchTextChangedCommandProperty); }
            set { SetValue(SearchTextChangedCommandProperty, value); }
        }

        public object SearchTextChangedCommandParameter {
            get { return GetValue(SearchTextChangedCommandParameterProperty); }
            set { SetValue(SearchTextChangedCommandParameterProperty, value); }
        }

        public ICommand SelectionChangedCommand {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        public object SelectionChangedCommandParameter {
            get { return GetValue(SelectionChangedCommandParameterProperty); }
            set { SetValue(SelectionChangedCommandParameterProperty, value); }
        }

        internal ComboBoxEditStyle DefaultThemeStyle {
            // Cast and cached on first read, so later reads skip the base lookup.
            get { return defaultThemeStyle ?? (defaultThemeStyle = (ComboBoxEditStyle)base.DefaultThemeStyle); }
        }

        public event EventHandler SearchTextChanged;
        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised once for each item being filtered; handlers decide whether the item matches by
        /// setting IsItemMatch.
        /// </summary>
        internal event EventHandler<FilterItemsEventArgs> FilterItems;

        protected virtual void OnValueMemberChanged() {
            // Lets a SelectedValue that was set before ValueMember be resolved once ValueMember is
            // known, for example when both come from markup in that order.
            if(pendingSelectedValue == null)
                return;
            ApplyPendingSelectedValue();
        }

        protected virtual void OnSelectedIndexChanged() {
            bool shouldRaiseSelectionChanged = false;
            // The sync writes the other selection properties, which fires their change callbacks;
            // those nested calls find the locker held, so they neither sync again nor raise the
            // event, and one user change raises SelectionChanged once.
            PropertyLocker.DoLockedActionIfNotLocked(delegate {
                shouldRaiseSelectionChanged = SynchronizeSelectionFromIndex();
            });
            if(shouldRaiseSelectionChanged)
                PropertyLocker.DoIfNotLocked(delegate {
                    RaiseSelectionChanged();
                });
        }

        protected virtual void OnSelectedItemChanged() {
            bool shouldRaiseSelectionChanged = false;
            PropertyLocker.DoLockedActionIfNotLocked(delegate {
                shouldRaiseSelectionChanged = SynchronizeSelectionFromItem();
            });
            if(shouldRaiseSelectionChanged)
                PropertyLocker.DoIfNotLocked(delegate {
                    RaiseSelectionChanged();
                });
        }

        protected virtual void OnSelectedValueChanged() {
            bool shouldRaiseSelectionChanged = false;
            PropertyLocker.DoLockedActionIfNotLocked(delegate {
                shouldRaiseSelectionChanged = SynchronizeSelectionFromValue();
            });
            if(shouldRaiseSelectionChanged)
                PropertyLocker.DoIfNotLocked(delegate {
                    RaiseSelectionChanged();
                });
        }

        protected virtual void OnSearchTextChanged() {
            // The event is raised first, then the command runs with its bound parameter.
            SearchTextChanged?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(SearchTextChangedCommand, SearchTextChangedCommandParameter);
        }

        protected override void OnItemsSourceChanged() {
            base.OnItemsSourceChanged();
            // A null source has nothing to resolve against, so pending selections are kept for a
            // later source.
            if(ItemsSource == null)
                return;
            // Pending selections are retried in the order index, item, value, and each one that
            // resolves clears the other pending fields.
            if(pendingSelectedIndex != -1)
                ApplyPendingSelectedIndex();
            if(pendingSelectedItem != null)
                ApplyPendingSelectedItem();
            if(pendingSelectedValue != null)
                ApplyPendingSelectedValue();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            // Gives the icon image sources the control's binding context, so bindings set on the
            // icons resolve against the same data.
            SetInheritedContext(DropDownIcon);
            SetInheritedContext(DropUpIcon);
        }

        protected override EditBaseStyle CreateDefaultThemeStyle() {
            return new ComboBoxEditStyle(this);
        }

        bool SynchronizeSelectionFromIndex() {
            // -1 clears the item and value and drops every pending selection, so it also cancels a
            // selection still waiting for data.
            if(SelectedIndex == -1) {
                SetValueFromRenderer(SelectedItemProperty, null);
                SetValueFromRenderer(SelectedValueProperty, null);
                pendingSelectedIndex = -1;
                pendingSelectedItem = null;
                pendingSelectedValue = null;
                return true;
            }
            // Example: SelectedIndex 5 with three items stores 5 as pending and returns false; a
            // later source with six or more items resolves it.
            if(SelectedIndex < 0 || SelectedIndex >= CollectionWrapper.Count) {
                pendingSelectedIndex = SelectedIndex;
                return false;
            }
            object selectedItem = CollectionWrapper[SelectedIndex];
            pendingSelectedIndex = -1;
            object selectedValue;
            // Without ValueMember the item is its own value; with it, the named member is read
            // from the item by reflection.
            if(String.IsNullOrEmpty(ValueMember)) {
                selectedValue = selectedItem;
            } else {
                ReflectionUtils.TryGetPropertyValue(selectedItem, ValueMember, out selectedValue);
            }
            SetValueFromRenderer(SelectedItemProperty, selectedItem);
            SetValueFromRenderer(SelectedValueProperty, selectedValue);
            pendingSelectedItem = null;
            pendingSelectedValue = null;
            return true;
        }

        bool SynchronizeSelectionFromItem() {
            // A null item resets the index to -1 and the value to null, and drops the pending
            // index and value.
            if(SelectedItem == null) {
                SetValueFromRenderer(SelectedIndexProperty, -1);
                SetValueFromRenderer(SelectedValueProperty, null);
                pendingSelectedIndex = -1;
                pendingSelectedValue = null;
                return true;
            }
            // The index comes from the item's position in the collection, so an item that is not
            // in the collection resolves to no index.
            int selectedIndex = CollectionWrapper.IndexOf(SelectedItem);
            // An item that is not in the collection is kept pending and the index and value are
            // left as they were.
            if(selectedIndex == -1) {
                pendingSelectedItem = SelectedItem;
                return false;
            }
            pendingSelectedItem = null;
            object selectedValue;
            if(String.IsNullOrEmpty(ValueMember)) {
                selectedValue = SelectedItem;
            } else {
                ReflectionUtils.TryGetPropertyValue(SelectedItem, ValueMember, out selectedValue);
            }
            SetValueFromRenderer(SelectedIndexProperty, selectedIndex);
            SetValueFromRenderer(SelectedValueProperty, selectedValue);
            pendingSelectedIndex = -1;
            pendingSelectedValue = null;
            return true;
        }

        bool SynchronizeSelectionFromValue() {
            if(SelectedValue == null) {
                SetValueFromRenderer(SelectedItemProperty, null);
                SetValueFromRenderer(SelectedIndexProperty, -1);
                pendingSelectedIndex = -1;
                pendingSelectedValue = null;
                pendingSelectedItem = null;
                return true;
            }
            // Without ValueMember the value must be an item itself: its type must be assignable to
            // the collection's item type and it must appear in the collection.
            if(String.IsNullOrEmpty(ValueMember)) {
                if(CollectionWrapper.ItemType.IsAssignableFrom(SelectedValue.GetType())) {
                    if(CollectionWrapper.IndexOf(SelectedValue) == -1) {
                        pendingSelectedValue = SelectedValue;
                        return false;
                    }
                    SetValueFromRenderer(SelectedItemProperty, SelectedValue);
                    pendingSelectedValue = null;
                    pendingSelectedItem = null;
                } else {
                    pendingSelectedValue = SelectedValue;
                    return false;
                }
            } else {
                // With ValueMember the collection is searched for an item whose member equals the
                // value; if none is found the value is kept pending.
                object selectedItem = CollectionWrapper.ItemByValue(ValueMember, SelectedValue);
                if(selectedItem == null) {
                    pendingSelectedValue = SelectedValue;
                    return false;
                }
                SetValueFromRenderer(SelectedItemProperty, selectedItem);
                pendingSelectedValue = null;
                pendingSelectedItem = null;
            }
            // SelectedItem was just written above, so this reads the resolved item and stores its
            // position as the index.
            SetValueFromRenderer(SelectedIndexProperty, CollectionWrapper.IndexOf(SelectedItem));
            pendingSelectedIndex = -1;
            return true;
        }

        void RaiseSelectionChanged() {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            ExecuteCommand(SelectionChangedCommand, SelectionChangedCommandParameter);
        }

        /// <summary>
        /// IsItemMatch is reset to true before each call, so with no handler, or a handler that
        /// leaves it alone, every item matches and only a handler that sets it to false excludes
        /// the item.
        /// </summary>
        bool IComboBoxEditController.SendFilterItemEvent(object item, string constraint) {
            filterItemsEventArgs.Item = item;
            filterItemsEventArgs.Constraint = constraint;
            filterItemsEventArgs.IsItemMatch = true;
            FilterItems?.Invoke(this, filterItemsEventArgs);
            return filterItemsEventArgs.IsItemMatch;
        }

        void OnDropDownIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Forwards the changed property name tagged as the drop-down icon, so the icon can be
            // refreshed when a property of its image source changes.
            RaiseIconPropertyChanged(IconType.DropDown, e.PropertyName);
        }

        void OnDropUpIconPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Same as for the drop-down icon, but tagged as the drop-up icon.
            RaiseIconPropertyChanged(IconType.DropUp, e.PropertyName);
        }

        void ApplyPendingSelectedIndex() {
            // Assigning a bindable property the value it already holds fires no change callback,
            // so when the property already equals the pending index the handler is called directly
            // to retry the lookup.
            if(SelectedIndex == pendingSelectedIndex)
                OnSelectedIndexChanged();
            else
                SelectedIndex = pendingSelectedIndex;
        }

        void ApplyPendingSelectedItem() {
            // As with the index, the handler is called directly when SelectedItem already equals
            // the pending item, because assigning the same item would not run it.
            if(SelectedItem == pendingSelectedItem)
                OnSelectedItemChanged();
            else
                SelectedItem = pendingSelectedItem;
        }

        void ApplyPendingSelectedValue() {
            // As with the index, the handler is called directly when SelectedValue already equals
            // the pending value, because assigning the same value would not run it.
            if(SelectedValue == pendingSelectedValue)
                OnSelectedValueChanged();
            else
                SelectedValue = pendingSelectedValue;
        }
    }

    /// <summary>
    /// Carries one item and the current search constraint to FilterItems handlers, and carries
    /// their verdict back in IsItemMatch.
    /// </summary>
    class FilterItemsEventArgs {
        public object Item { get; internal set; }
        public string Constraint { get; internal set; }
        /// <summary>
        /// The only member handlers set; SendFilterItemEvent reads it back as the filter result.
        /// </summary>
        public bool IsItemMatch { get; set; }
    }
}
