/*
 * Turns attribute strings into Xamarin.Forms values: a Keyboard by static property name, where
 * null or unknown names give Default; a Color by ColorTypeConverter; and a date parsed with the
 * invariant culture.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm.Metadata {
    static class AttributeValueParser {
        public static Keyboard ToKeyboard(string name) {
            return (Keyboard)typeof(Keyboard).GetProperty(name ?? nameof(Keyboard.Default))?.GetValue(null) ?? Keyboard.Default;
        }
        public static Color ToColor(string value) {
            return (Color)new ColorTypeConverter().ConvertFromInvariantString(value);
        }
        public static DateTime ToDate(string value) {
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
