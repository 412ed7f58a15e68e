/*
 * Drives the editors of a DataFormView's items. It creates each editor once, loads it from the
 * source, and listens for value changes and lost focus to commit or validate as the form's modes
 * say. Validate and Commit gather the current editor value of every editable item and run the
 * form-level check first. Each requested item is then checked or committed on its own, and any
 * error is shown on its editor. While a value is loaded into an editor, isResetting keeps that
 * load from counting as a user edit.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XamarinForms.DataForm.Validation;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    // The part a platform renderer plays for a DataFormView: it keeps the editors of the items and moves values.
    class ManagedDataForm : INativeDataForm {
        readonly DataFormView dataForm;
        readonly DataFormDataSource dataSource;
        bool isResetting;

        public ManagedDataForm(DataFormView dataForm) {
            this.dataForm = dataForm;
            dataSource = new DataFormDataSource(dataForm);
            // Every editor is refreshed when the data source's items change, and once in the
            // constructor.
            dataSource.DataFormItemsChanged += (s, e) => UpdateAllEditors();
            UpdateAllEditors();
        }

        public CommitMode CommitMode { get { return dataForm.CommitMode; } set { dataForm.CommitMode = value; } }
        public CommitMode ValidationMode { get { return dataForm.ValidationMode; } set { dataForm.ValidationMode = value; } }

        DataFormItem FindItem(string propertyName) {
            return dataForm.Items.FirstOrDefault(i => i.FieldName == propertyName);
        }
        /// <summary>
        /// Read-only items and items without an accessor are never validated or committed.
        /// </summary>
        IEnumerable<DataFormItem> EditableItems => dataForm.Items.Where(i => !i.IsReadOnly && i.PropertyAccessor != null);

        public void ResetValue(string propertyName) {
            DataFormItem item = FindItem(propertyName);
            if(item != null) ResetValue(item);
        }
        /// <summary>
        /// The flag brackets the reset so the value-change handler ignores it; afterwards any shown
        /// error is cleared.
        /// </summary>
        void ResetValue(DataFormItem item) {
            isResetting = true;
            item.ResetValue();
            isResetting = false;
            ShowError(item, null);
        }
        public object GetValue(string propertyName) {
            // Returns the editor's value, not the source property's; an unknown name gives null.
            return FindItem(propertyName)?.GetEditorValue();
        }
        public bool Validate() {
            return Process(EditableItems, false);
        }
        public bool Validate(string propertyName) {
            return Process(EditableItems.Where(i => i.FieldName == propertyName), false);
        }
        public void Commit() {
            Process(EditableItems, true);
        }
        public void Commit(string propertyName) {
            Process(EditableItems.Where(i => i.FieldName == propertyName), true);
        }
        bool Process(IEnumerable<DataFormItem> items, bool commit) {
            // Values of all editable items are gathered even for one field, so form-level rules
            // see the whole form. Two editable items with the same FieldName make ToDictionary
            // throw.
            Dictionary<string, object> values = EditableItems.ToDictionary(i => i.FieldName, i => i.GetEditorValue());
            FormErrorInfo formErrors = dataForm.ValidateValues(values);
            bool isValid = true;
            foreach(DataFormItem item in items.ToList()) {
                // A form-level error for a field wins. The item's own Validate or Commit then runs
                // only when the form check reported nothing for it, so a field with a form error
                // is not committed.
                if(!formErrors.Errors.TryGetValue(item.FieldName, out string error)) {
                    object value = values[item.FieldName];
                    ErrorInfo result = commit ? dataForm.Commit(value, item) : dataForm.Validate(value, item);
                    error = result.HasError ? result.ErrorMessage : null;
                }
                ShowError(item, error);
                // The result is true only when every processed item ended without error; an empty
                // set gives true.
                isValid &= error == null;
            }
            return isValid;
        }
        static void ShowError(DataFormItem item, string error) {
            // Editors that are not EditBase show no error.
            if(item.InnerEditor is EditBase editor) {
                editor.ErrorText = error;
                editor.HasError = error != null;
            }
        }

        public void UpdateAllEditors() {
            foreach(DataFormItem item in dataForm.Items.ToList())
                UpdateEditor(item);
        }
        public void UpdateEditor(string propertyName) {
            UpdateEditor(FindItem(propertyName));
        }
        void UpdateEditor(DataFormItem item) {
            // EnsureEditor returns false for an item already set up, so handlers are attached once
            // per item.
            if(item == null || !item.EnsureEditor()) return;
            item.EditorValueOwner.PropertyChanged += (s, e) => {
                // Only a change of the value property counts. When both modes equal the triggering
                // mode, CommitMode wins and the item is committed, not just validated.
                if(!isResetting && e.PropertyName == item.GetEditorValueProperty()?.PropertyName)
                    OnEditorChanged(item, CommitMode.PropertyChanged);
            };
            if(item.InnerEditor is View editor) {
                EditorRenderer.Get(editor);
                editor.Unfocused += (s, e) => OnEditorChanged(item, CommitMode.LostFocus);
            }
            // The value is loaded after the handlers are attached; isResetting keeps this load
            // from triggering a commit.
            ResetValue(item);
        }
        void OnEditorChanged(DataFormItem item, CommitMode mode) {
            // Handlers stay attached after an item leaves the form, so events from removed items
            // are ignored here.
            if(item.Parent != dataForm) return;
            if(dataForm.CommitMode == mode)
                Commit(item.FieldName);
            else if(dataForm.ValidationMode == mode)
                Validate(item.FieldName);
        }
        public void ViewsStructureChanged() {
            UpdateAllGroups();
        }
        public void ViewsStructureChanged(string groupName) {
            UpdateGroup(groupName);
        }
        public void UpdateAllGroups() {
            // Groups are reordered before the editors are refreshed.
            dataSource.ReOrderGroups();
            UpdateAllEditors();
        }
        public void UpdateGroup(string groupName) {
            UpdateAllEditors();
        }
    }
}
