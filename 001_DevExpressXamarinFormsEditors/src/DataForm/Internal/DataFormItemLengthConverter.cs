/*
 * Converts XAML strings into DataFormItemLength values. A plain number becomes a fixed length, and
 * "*" or a number followed by "*" becomes a star length. Numbers are read with the invariant
 * culture, so the decimal separator is always a point.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.DataForm.Internal {
    [TypeConversion(typeof(DataFormItemLength))]
    public class DataFormItemLengthConverter : TypeConverter {
        public override object ConvertFromInvariantString(string value) {
            if(value == null)
                return null;
            // Trimming first lets padded input such as " 2* " match the same rules as "2*".
            value = value.Trim();
            if(double.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out double result))
                return Fixed(result);
            if(TryParse(value, out object obj))
                return obj;
            // Anything matching neither form, such as "abc" or "*2", ends here as a
            // FormatException rather than a null result.
            throw new FormatException();
        }
        protected object Fixed(double length) {
            return new DataFormItemLength(length);
        }
        protected bool TryParse(string value, out object result) {
            result = null;
            // A bare "*" means a star length with weight 1.0.
            if(0 == String.Compare(value, "*", StringComparison.OrdinalIgnoreCase)) {
                result = new DataFormItemLength(1.0, DataFormItemLengthUnitType.Star);
                return true;
            }
            double starValue;
            // For "2.5*" the last character is cut off, "2.5" is parsed, and the result is a star
            // length of 2.5.
            if(value.EndsWith("*", StringComparison.Ordinal) && double.TryParse(value.Substring(0, value.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture, out starValue)) {
                result = new DataFormItemLength(starValue, DataFormItemLengthUnitType.Star);
                return true;
            }
            return false;
        }
    }
}
