/*
 * Hosts a data-editing form as a Xamarin.Forms view. Dozens of two-way bindable properties hold
 * the layout, label, bottom-text, group-header, separator and editor styling settings, and the
 * Items and Groups collections hold the form's rows and their groups. Public Commit, Validate and
 * GetValue calls are forwarded to an INativeDataForm; the constructor installs a ManagedDataForm
 * as that form. A per-item commit runs a fixed pipeline: pre-validators check the incoming value,
 * the value is written to the item, and post-validators check what the item then reports. Internal
 * methods raise the ValidateProperty, ValidateForm and GeneratePropertyItem events, and changes to
 * the box mode and binding context are pushed down to the items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.DataForm.Themes;
using DevExpress.XamarinForms.DataForm.Validation;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.Themes;
using DevExpress.XamarinForms.Editors.DataForm.Validation;

namespace DevExpress.XamarinForms.DataForm {
    /// <summary>
    /// Child elements written inside this view in XAML are added to the Items collection.
    /// </summary>
    [ContentProperty("Items")]
    public class DataFormView : View {
        /// <summary>
        /// A Thickness with all four sides set to NaN, because the single-argument constructor
        /// applies its value to every side.
        /// </summary>
        internal static readonly Thickness DefaultPadding = new Thickness(double.NaN);
        /// <summary>
        /// This registrar is used only to create the read-only DefaultThemeStyle property key
        /// below; every other property is created through BindingUtils.
        /// </summary>
        static readonly BindableRegistrar<DataFormView> builder = BindableRegistrar.New<DataFormView>();

        /// <summary>
        /// A read-only key, so only code that holds it can assign DefaultThemeStyle; the protected
        /// setter below is that code in this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        internal static readonly BindablePropertyKey DefaultThemeStylePropertyKey = builder
            .Create(it => it.DefaultThemeStyle).AsReadOnlyProperty();
        /// <summary>
        /// This is the readable side of the key above; the public DefaultThemeStyle getter reads
        /// through it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public static readonly BindableProperty DefaultThemeStyleProperty = DefaultThemeStylePropertyKey.BindableProperty;


        /// <summary>
        /// Every property created through BindingUtils here defaults to BindingMode.TwoWay, so a
        /// binding on any of them writes view-side changes back to its source. DataObject defaults
        /// to null and is also handed to ValidateForm handlers as the object being edited.
        /// </summary>
        public static readonly BindableProperty DataObjectProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, object>(o => o.DataObject, null, BindingMode.TwoWay);
        public static readonly BindableProperty IsAutoGenerationEnabledProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.IsAutoGenerationEnabled, true, BindingMode.TwoWay);
        public static readonly BindableProperty CommitModeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, CommitMode>(o => o.CommitMode, CommitMode.Manually, BindingMode.TwoWay);
        /// <summary>
        /// ValidationMode reuses the CommitMode enum for its values, and it has the same Manually
        /// default as CommitMode.
        /// </summary>
        public static readonly BindableProperty ValidationModeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, CommitMode>(o => o.ValidationMode, CommitMode.Manually, BindingMode.TwoWay);
        /// <summary>
        /// The label width defaults to a proportional 0.3-star GridLength; its min and max width
        /// properties default to 0 and positive infinity.
        /// </summary>
        public static readonly BindableProperty EditorLabelWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, GridLength>(o => o.EditorLabelWidth, new GridLength(0.3, GridUnitType.Star), BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelMinWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorLabelMinWidth, 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelMaxWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorLabelMaxWidth, double.PositiveInfinity, BindingMode.TwoWay);
        /// <summary>
        /// EditorWidth uses DataFormItemLength rather than GridLength and defaults to 1.0 in star
        /// units.
        /// </summary>
        public static readonly BindableProperty EditorWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, DataFormItemLength>(o => o.EditorWidth, new DataFormItemLength(1.0, DataFormItemLengthUnitType.Star), BindingMode.TwoWay);
        public static readonly BindableProperty EditorMinWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorMinWidth, 0.0, BindingMode.TwoWay);
        public static readonly BindableProperty EditorMaxWidthProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorMaxWidth, double.PositiveInfinity, BindingMode.TwoWay);
        public static readonly BindableProperty EditorPaddingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Thickness>(o => o.EditorPadding, new Thickness(), BindingMode.TwoWay);
        /// <summary>
        /// Spacing, indent and several font-size settings default to -1.0. Padding-style settings
        /// default to a zero Thickness, except ContentPadding.
        /// </summary>
        public static readonly BindableProperty EditorHorizontalSpacingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorHorizontalSpacing, -1.0, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelIndentProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorLabelIndent, -1.0, BindingMode.TwoWay);

        /// <summary>
        /// The label color defaults to black, help text to light gray and errors to red. The
        /// group-header and separator colors further down default to new Color().
        /// </summary>
        public static readonly BindableProperty EditorLabelColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.EditorLabelColor, Color.Black, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, FontAttributes>(o => o.EditorLabelFontAttributes, FontAttributes.None, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, string>(o => o.EditorLabelFontFamily, null, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelFontSizeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorLabelFontSize, -1.0, BindingMode.TwoWay);

        public static readonly BindableProperty EditorBottomTextFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, FontAttributes>(o => o.EditorBottomTextFontAttributes, FontAttributes.None, BindingMode.TwoWay);
        public static readonly BindableProperty EditorBottomTextFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, string>(o => o.EditorBottomTextFontFamily, null, BindingMode.TwoWay);
        public static readonly BindableProperty EditorBottomTextFontSizeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.EditorBottomTextFontSize, -1.0, BindingMode.TwoWay);

        public static readonly BindableProperty EditorHelpTextColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.EditorHelpTextColor, Color.LightGray, BindingMode.TwoWay);
        public static readonly BindableProperty EditorErrorColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.EditorErrorColor, Color.Red, BindingMode.TwoWay);

        public static readonly BindableProperty AllowCollapseGroupsProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.AllowCollapseGroups, true, BindingMode.TwoWay);
        public static readonly BindableProperty IsGroupHeaderVisibleProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.IsGroupHeaderVisible, true, BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderBackgroundColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.GroupHeaderBackgroundColor, new Color(), BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, FontAttributes>(o => o.GroupHeaderFontAttributes, FontAttributes.None, BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderTextColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.GroupHeaderTextColor, new Color(), BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, string>(o => o.GroupHeaderFontFamily, null, BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderFontSizeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.GroupHeaderFontSize, -1.0, BindingMode.TwoWay);
        public static readonly BindableProperty GroupHeaderPaddingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Thickness>(o => o.GroupHeaderPadding, new Thickness(), BindingMode.TwoWay);

        public static readonly BindableProperty RowSeparatorColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(o => o.RowSeparatorColor, new Color(), BindingMode.TwoWay);
        public static readonly BindableProperty RowSeparatorThicknessProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, double>(o => o.RowSeparatorThickness, 0, BindingMode.TwoWay);
        public static readonly BindableProperty IsLastRowSeparatorVisibleProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.IsLastRowSeparatorVisible, false, BindingMode.TwoWay);

        public static readonly BindableProperty PickerSourceProviderProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, IPickerSourceProvider>(o => o.PickerSourceProvider, null, BindingMode.TwoWay);
        /// <summary>
        /// EditorBoxMode is the only property created through BindingUtils that registers a change
        /// callback. BoxModeChanged copies the new mode onto every item currently in Items.
        /// </summary>
        public static readonly BindableProperty EditorBoxModeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, BoxMode>(o => o.EditorBoxMode, BoxMode.Outlined, BindingMode.TwoWay, null, BoxModeChanged);
        /// <summary>
        /// ContentPadding defaults to a Thickness of -1 on every side.
        /// </summary>
        public static readonly BindableProperty ContentPaddingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Thickness>(o => o.ContentPadding, new Thickness(-1), BindingMode.TwoWay);
        public static readonly BindableProperty ReserveBottomTextLineProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.ReserveBottomTextLine, false, BindingMode.TwoWay);

        public static readonly BindableProperty EditorLabelHorizontalAlignmentProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, LayoutAlignment>(it => it.EditorLabelHorizontalAlignment, LayoutAlignment.Start, BindingMode.TwoWay);
        public static readonly BindableProperty EditorLabelPositionProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, DataFormLabelPosition>(o => o.EditorLabelPosition, DataFormLabelPosition.Left, BindingMode.TwoWay);
        public static readonly BindableProperty IsEditorLabelVisibleProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.IsEditorLabelVisible, true, BindingMode.TwoWay);
        public static readonly BindableProperty IgnoreDataAnnotationValidationProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, bool>(o => o.IgnoreDataAnnotationValidation, false, BindingMode.TwoWay);

        internal static readonly BindableProperty GroupContentBackgroundColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormView, Color>(it => it.GroupContentBackgroundColor, new Color(), BindingMode.TwoWay);
        /// <summary>
        /// These two members are filled outside this class. GetItem first finds a group by its
        /// position in VisibleGroups, then uses its GroupName as the key into GroupToItems.
        /// </summary>
        internal IList<DataFormGroup> VisibleGroups { get; } = new List<DataFormGroup>();
        internal Dictionary<string, SortedList<DataFormItem>> GroupToItems { get; } = new Dictionary<string, SortedList<DataFormItem>>();
        /// <summary>
        /// The collection fields are assigned only in the constructor, so Items, Groups and their
        /// Internal counterparts always return the same instances.
        /// </summary>
        DataFormItemsCollection itemsCollection;
        DataFormGroupsCollection groupsCollection;
        /// <summary>
        /// This is the target of the forwarding methods Commit, Validate, GetValue and
        /// ResetEditors; SetNativeForm replaces it.
        /// </summary>
        INativeDataForm nativeDataForm;

        /// <summary>
        /// Each view builds its own validator chains from the factories. preValidators judge a
        /// value before it is written to an item, and postValidators judge the value the item
        /// reports after the write. formValidator checks a whole dictionary of values at once.
        /// </summary>
        DataFormPropertyValidator preValidators = DataFormPropertyValidatorFactory.CreatePreValidators();
        DataFormPropertyValidator postValidators = DataFormPropertyValidatorFactory.CreatePostValidators();
        DataFormValidator formValidator = DataFormValidatorFactory.CreateValidators();

        public DataFormView() {
            // The core theme is loaded before any collection or style object in this constructor
            // is created.
            ThemeLoader<StylesCore>.Instance.LoadTheme();
            // The items collection receives this view, while the groups collection is created
            // without a reference to it.
            itemsCollection = new DataFormItemsCollection(this);
            groupsCollection = new DataFormGroupsCollection();
            DefaultThemeStyle = new DataFormStyle(this);
            // The native form is installed last, so the forwarding methods have a target as soon
            // as construction finishes.
            SetNativeForm(new ManagedDataForm(this));
        }

        public object DataObject {
            get { return GetValue(DataObjectProperty); }
            set { SetValue(DataObjectProperty, value); }
        }
        public bool IsAutoGenerationEnabled {
            get { return (bool)GetValue(IsAutoGenerationEnabledProperty); }
            set { SetValue(IsAutoGenerationEnabledProperty, value); }
        }
        public CommitMode CommitMode {
            get { return (CommitMode)GetValue(CommitModeProperty); }
            set { SetValue(CommitModeProperty, value); }
        }
        public CommitMode ValidationMode {
            get { return (CommitMode)GetValue(ValidationModeProperty); }
            set { SetValue(ValidationModeProperty, value); }
        }
        public bool ReserveBottomTextLine {
            get { return (bool)GetValue(ReserveBottomTextLineProperty); }
            set { SetValue(ReserveBottomTextLineProperty, value); }
        }

        public bool AllowCollapseGroups {
            get { return (bool)GetValue(AllowCollapseGroupsProperty); }
            set { SetValue(AllowCollapseGroupsProperty, value); }
        }
        public bool IsGroupHeaderVisible {
            get { return (bool)GetValue(IsGroupHeaderVisibleProperty); }
            set { SetValue(IsGroupHeaderVisibleProperty, value); }
        }
        public Color GroupHeaderBackgroundColor {
            get { return (Color)GetValue(GroupHeaderBackgroundColorProperty); }
            set { SetValue(GroupHeaderBackgroundColorProperty, value); }
        }
        public Color GroupHeaderTextColor {
            get { return (Color)GetValue(GroupHeaderTextColorProperty); }
            set { SetValue(GroupHeaderTextColorProperty, value); }
        }
        public double GroupHeaderFontSize {
            get { return (double)GetValue(GroupHeaderFontSizeProperty); }
            set { SetValue(GroupHeaderFontSizeProperty, value); }
        }
        public string GroupHeaderFontFamily {
            get { return (string)GetValue(GroupHeaderFontFamilyProperty); }
            set { SetValue(GroupHeaderFontFamilyProperty, value); }
        }
        public FontAttributes GroupHeaderFontAttributes {
            get { return (FontAttributes)GetValue(GroupHeaderFontAttributesProperty); }
            set { SetValue(GroupHeaderFontAttributesProperty, value); }
        }
        public Thickness GroupHeaderPadding {
            get { return (Thickness)GetValue(GroupHeaderPaddingProperty); }
            set { SetValue(GroupHeaderPaddingProperty, value); }
        }

        public Color RowSeparatorColor {
            get { return (Color)GetValue(RowSeparatorColorProperty); }
            set { SetValue(RowSeparatorColorProperty, value); }
        }
        public double RowSeparatorThickness {
            get { return (double)GetValue(RowSeparatorThicknessProperty); }
            set { SetValue(RowSeparatorThicknessProperty, value); }
        }
        public bool IsLastRowSeparatorVisible {
            get { return (bool)GetValue(IsLastRowSeparatorVisibleProperty); }
            set { SetValue(IsLastRowSeparatorVisibleProperty, value); }
        }

        /// <summary>
        /// These return the same objects as GroupsInternal and ItemsInternal, typed as
        /// ObservableCollection. There is no setter, so callers can change the contents but not the
        /// instance.
        /// </summary>
        public ObservableCollection<DataFormGroup> Groups {
            get { return groupsCollection; }
        }

        public ObservableCollection<DataFormItem> Items {
            get { return itemsCollection; }
        }

        public IPickerSourceProvider PickerSourceProvider {
            get { return (IPickerSourceProvider)GetValue(PickerSourceProviderProperty); }
            set { SetValue(PickerSourceProviderProperty, value); }
        }
        public BoxMode EditorBoxMode {
            get { return (BoxMode)GetValue(EditorBoxModeProperty); }
            set { SetValue(EditorBoxModeProperty, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public DataFormStyle DefaultThemeStyle {
            get { return (DataFormStyle)GetValue(DefaultThemeStyleProperty); }
            // The write goes through the read-only key. Xamarin.Forms rejects SetValue with the
            // public DefaultThemeStyleProperty because that property is read-only.
            protected set { SetValue(DefaultThemeStylePropertyKey, value); }
        }
        internal Color GroupContentBackgroundColor {
            get { return (Color)GetValue(GroupContentBackgroundColorProperty); }
            set { SetValue(GroupContentBackgroundColorProperty, value); }
        }
        internal DataFormItemsCollection ItemsInternal {
            get { return itemsCollection; }
        }
        internal DataFormGroupsCollection GroupsInternal {
            get { return groupsCollection; }
        }

        public LayoutAlignment EditorLabelHorizontalAlignment {
            get { return (LayoutAlignment)GetValue(EditorLabelHorizontalAlignmentProperty); }
            set { SetValue(EditorLabelHorizontalAlignmentProperty, value); }
        }
        public DataFormLabelPosition EditorLabelPosition {
            get { return (DataFormLabelPosition)GetValue(EditorLabelPositionProperty); }
            set { SetValue(EditorLabelPositionProperty, value); }
        }
        public bool IsEditorLabelVisible {
            get { return (bool)GetValue(IsEditorLabelVisibleProperty); }
            set { SetValue(IsEditorLabelVisibleProperty, value); }
        }
        public GridLength EditorLabelWidth {
            get { return (GridLength)GetValue(EditorLabelWidthProperty); }
            set { SetValue(EditorLabelWidthProperty, value); }
        }
        public double EditorLabelMinWidth {
            get { return (double)GetValue(EditorLabelMinWidthProperty); }
            set { SetValue(EditorLabelMinWidthProperty, value); }
        }
        public double EditorLabelMaxWidth {
            get { return (double)GetValue(EditorLabelMaxWidthProperty); }
            set { SetValue(EditorLabelMaxWidthProperty, value); }
        }
        public DataFormItemLength EditorWidth {
            get { return (DataFormItemLength)GetValue(EditorWidthProperty); }
            set { SetValue(EditorWidthProperty, value); }
        }
        public double EditorMinWidth {
            get { return (double)GetValue(EditorMinWidthProperty); }
            set { SetValue(EditorMinWidthProperty, value); }
        }
        public double EditorMaxWidth {
            get { return (double)GetValue(EditorMaxWidthProperty); }
            set { SetValue(EditorMaxWidthProperty, value); }
        }
        public Color EditorLabelColor {
            get { return (Color)GetValue(EditorLabelColorProperty); }
            set { SetValue(EditorLabelColorProperty, value); }
        }
        public double EditorLabelFontSize {
            get { return (double)GetValue(EditorLabelFontSizeProperty); }
            set { SetValue(EditorLabelFontSizeProperty, value); }
        }
        public FontAttributes EditorLabelFontAttributes {
            get { return (FontAttributes)GetValue(EditorLabelFontAttributesProperty); }
            set { SetValue(EditorLabelFontAttributesProperty, value); }
        }
        public string EditorLabelFontFamily {
            get { return (string)GetValue(EditorLabelFontFamilyProperty); }
            set { SetValue(EditorLabelFontFamilyProperty, value); }
        }

        public double EditorBottomTextFontSize {
            get { return (double)GetValue(EditorBottomTextFontSizeProperty); }
            set { SetValue(EditorBottomTextFontSizeProperty, value); }
        }
        public FontAttributes EditorBottomTextFontAttributes {
            get { return (FontAttributes)GetValue(EditorBottomTextFontAttributesProperty); }
            set { SetValue(EditorBottomTextFontAttributesProperty, value); }
        }
        public string EditorBottomTextFontFamily {
            get { return (string)GetValue(EditorBottomTextFontFamilyProperty); }
            set { SetValue(EditorBottomTextFontFamilyProperty, value); }
        }

        public Color EditorHelpTextColor {
            get { return (Color)GetValue(EditorHelpTextColorProperty); }
            set { SetValue(EditorHelpTextColorProperty, value); }
        }
        public Color EditorErrorColor {
            get { return (Color)GetValue(EditorErrorColorProperty); }
            set { SetValue(EditorErrorColorProperty, value); }
        }

        public Thickness EditorPadding {
            get { return (Thickness)GetValue(EditorPaddingProperty); }
            set { SetValue(EditorPaddingProperty, value); }
        }
        public double EditorHorizontalSpacing {
            get { return (double)GetValue(EditorHorizontalSpacingProperty); }
            set { SetValue(EditorHorizontalSpacingProperty, value); }
        }
        public double EditorLabelIndent {
            get { return (double)GetValue(EditorLabelIndentProperty); }
            set { SetValue(EditorLabelIndentProperty, value); }
        }
        public Thickness ContentPadding {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }
        public bool IgnoreDataAnnotationValidation {
            get { return (bool)GetValue(IgnoreDataAnnotationValidationProperty); }
            set { SetValue(IgnoreDataAnnotationValidationProperty, value); }
        }

        public event DataFormPropertyValidationEventHandler ValidateProperty;
        /// <summary>
        /// With no subscribers the result is valid. Otherwise all handlers share one args object,
        /// invoked in subscription order, and the result becomes an error carrying ErrorText if
        /// HasError is set once they return. For example, if one handler sets an error and a later
        /// handler clears it, the field counts as valid.
        /// </summary>
        internal ErrorInfo RaiseValidateProperty(string fieldName, object newValue, object previousValue) {
            if (ValidateProperty == null) return ErrorInfo.Valid();
            DataFormPropertyValidationEventArgs args = new DataFormPropertyValidationEventArgs(fieldName, newValue, previousValue);
            ValidateProperty(this, args);
            if (args == null || !args.HasError) return ErrorInfo.Valid();
            return ErrorInfo.Error(args.ErrorText);
        }
        public event DataFormValidationEventHandler ValidateForm;
        /// <summary>
        /// Handlers receive the candidate values keyed by name, together with the current
        /// DataObject. If HasErrors is set afterwards, args.Errors is wrapped into the returned
        /// FormErrorInfo; with no subscribers the result is valid.
        /// </summary>
        internal FormErrorInfo RaiseValidateForm(Dictionary<string, object> newValues) {
            if (ValidateForm == null) return FormErrorInfo.Valid();
            DataFormValidationEventArgs args = new DataFormValidationEventArgs(newValues, DataObject);
            ValidateForm(this, args);
            if(!args.HasErrors) return FormErrorInfo.Valid();
            return FormErrorInfo.WithErrors(args.Errors);
        }
        public event DataFormPropertyGenerationEventHandler GeneratePropertyItem;
        /// <summary>
        /// Handlers receive an args object that wraps the item. Nothing is read back from the args
        /// afterwards, so nothing here depends on what the handlers change.
        /// </summary>
        internal void RaiseGeneratePropertyItem(DataFormItem item) {
            if (GeneratePropertyItem == null) return;
            DataFormPropertyGenerationEventArgs args = new DataFormPropertyGenerationEventArgs(item);
            GeneratePropertyItem(this, args);
        }
        internal void ResetEditors() {
            // The native form resets each value by the item's FieldName, in Items order.
            foreach (DataFormItem item in Items) nativeDataForm.ResetValue(item.FieldName);
        }

        /// <summary>
        /// This static property-changed callback has to cast the sender back to the view and skips
        /// anything that is not a DataFormView. Items added after the change are not touched by it.
        /// </summary>
        static void BoxModeChanged(BindableObject bindable, object oldValue, object newValue) {
            DataFormView view = bindable as DataFormView;
            if (view != null && view.Items != null) {
                foreach (var item in view.Items) {
                    item.BoxMode = view.EditorBoxMode;
                }
            }
        }
        /// <summary>
        /// Groups that are null or have a null or empty GroupName are dropped without error.
        /// Nothing checks for duplicates, so registering the same group twice adds it twice.
        /// </summary>
        public void RegisterGroup(DataFormGroup group) {
            if (group == null || string.IsNullOrEmpty(group.GroupName)) return;
            Groups.Add(group);
        }
        /// <summary>
        /// Without a native form, Commit does nothing, both Validate overloads report true, and
        /// GetValue returns null.
        /// </summary>
        public void Commit() {
            if (nativeDataForm != null) nativeDataForm.Commit();
        }
        public bool Validate() {
            if (nativeDataForm == null) return true;
            return nativeDataForm.Validate();
        }
        public bool Validate(string propertyName) {
            if (nativeDataForm == null) return true;
            return nativeDataForm.Validate(propertyName);
        }
        /// <summary>
        /// This looks up a value by property name through the native form. It is a separate
        /// overload from BindableObject.GetValue(BindableProperty), which the property getters
        /// above use.
        /// </summary>
        public object GetValue(string propertyName) {
            if (nativeDataForm == null) return null;
            return nativeDataForm.GetValue(propertyName);
        }

        internal void SetNativeForm(INativeDataForm nativeDataForm) {
            this.nativeDataForm = nativeDataForm;
        }

        /// <summary>
        /// Per-item commit. If pre-validation fails, the item is left untouched and that error is
        /// returned. Otherwise the value is written, and the result is post-validation of whatever
        /// item.GetValue then reports. A post-validation error does not undo the write.
        /// </summary>
        internal ErrorInfo Commit(object value, DataFormItem item) {
            ErrorInfo result = PreValidate(value, item);
            if (result.HasError) return result;
            PostValue(value, item);
            return PostValidate(item);
        }
        internal void PostValue(object value, DataFormItem item) {
            item.SetValue(value);
        }
        /// <summary>
        /// The chain is chosen by comparing the value against what the item currently holds, using
        /// item.IsValuesEquals. For example, if the item holds 5, validating 5 runs postValidators,
        /// while validating 7 runs preValidators because the value has not been written yet.
        /// </summary>
        internal ErrorInfo Validate(object value, DataFormItem item) {
            object currentModelValue = item.GetValue();
            DataFormPropertyValidator validator = item.IsValuesEquals(currentModelValue, value) ? postValidators : preValidators;
            return ValidateCore(value, item, validator);
        }
        internal ErrorInfo PreValidate(object value, DataFormItem item) {
            return ValidateCore(value, item, preValidators);
        }
        internal ErrorInfo PostValidate(DataFormItem item) {
            object value = item.GetValue();
            return ValidateCore(value, item, postValidators);
        }
        /// <summary>
        /// Any exception thrown by a validator becomes the generic "Invalid input value" error.
        /// Validation therefore returns an ErrorInfo instead of throwing, but the exception's
        /// details are discarded.
        /// </summary>
        ErrorInfo ValidateCore(object value, DataFormItem item, DataFormPropertyValidator validator) {
            try {
                return validator.ProceedValidation(this, item, value);
            } catch {
                return ErrorInfo.Error("Invalid input value");
            }
        }
        /// <summary>
        /// The whole-form check passes this view and the values dictionary unchanged to
        /// formValidator.
        /// </summary>
        internal FormErrorInfo ValidateValues(Dictionary<string, object> values) {
            return formValidator.ProceedValidation(this, values);
        }

        internal DataFormItem GetItem(int groupIndex, int itemIndex) {
            // A groupIndex outside VisibleGroups makes the List indexer throw
            // ArgumentOutOfRangeException. A null entry returns null.
            DataFormGroup group = VisibleGroups[groupIndex];
            if (group == null)
                return null;
            // If GroupToItems has no entry for the group's GroupName, the Dictionary indexer
            // throws KeyNotFoundException.
            return GroupToItems[group.GroupName][itemIndex];
        }
        protected override void OnBindingContextChanged() {
            // The base call runs first so that this view's own BindingContext is updated before it
            // is handed down to the items.
            base.OnBindingContextChanged();
            foreach (DataFormItem item in Items) {
                // Only items with no context of their own receive the view's context. An item that
                // already has a non-null context keeps it, including one assigned by an earlier
                // run of this method.
                if (item.BindingContext == null) item.BindingContext = BindingContext;
            }
        }
    }
}
