/*
 * Event argument types for data form validation and item generation. Per-property validation
 * carries the property name with its proposed and current values, and whole-form validation
 * carries all new values with the data object. Generation passes along the created item. Handlers
 * report results by setting the mutable HasError, ErrorText and HasErrors members and by filling
 * the Errors dictionary.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.XamarinForms.DataForm
{
    public class DataFormPropertyValidationEventArgs : EventArgs
    {
        public string PropertyName { get; }
        public object NewValue { get; }
        public object CurrentValue { get; }
        public bool HasError { get; set; }
        public string ErrorText { get; set; }
        public DataFormPropertyValidationEventArgs(string propertyName, object newValue, object currentValue) {
            PropertyName = propertyName;
            NewValue = newValue;
            CurrentValue = currentValue;
        }
    }
    public class DataFormValidationEventArgs : EventArgs
    {
        public IReadOnlyDictionary<string, object> NewValues { get; }
        public object DataObject { get; }
        public bool HasErrors { get; set; }
        public Dictionary<string, string> Errors { get; }
        public DataFormValidationEventArgs(Dictionary<string, object> values, object dataObject) {
            NewValues = values;
            DataObject = dataObject;
            // Errors starts empty so handlers can add entries without creating the dictionary
            // themselves.
            Errors = new Dictionary<string, string>();
        }
    }
    public class DataFormPropertyGenerationEventArgs : EventArgs
    {
        public DataFormItem Item { get; }
        public DataFormPropertyGenerationEventArgs(DataFormItem item) {
            this.Item = item;
        }
    }
}
