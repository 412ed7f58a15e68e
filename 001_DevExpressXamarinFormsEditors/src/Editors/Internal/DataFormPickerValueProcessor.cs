/*
 * Maps between a native picker's selected index and a data form combo box item's value, leaving
 * both lookups to the DataFormComboBoxItem.
 */
using Xamarin.Forms;
using DevExpress.XamarinForms.DataForm;
using System;

namespace DevExpress.XamarinForms.Editors {
    class DataFormPickerValueProcessor {
        public static object GetValueByIndex<TNativeObject>(TNativeObject nativeValue, DataFormComboBoxItem item){
            int index;
            // The native value's text must parse as a non-negative int, e.g. "2" asks the item for
            // index 2, while null, "abc" or "-1" give null.
            if (nativeValue != null && Int32.TryParse(nativeValue.ToString(), out index) && index >= 0)
                return item.GetValueByIndex(index);
            return null;
        }
        public static int GetIndexByValue(object value, DataFormComboBoxItem item) {
            return item.GetIndexByValue(value);
        }
    }
}
