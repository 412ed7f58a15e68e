/*
 * An immutable width for a data form item: a number with a unit type, absolute when only the
 * number is given. Text such as XAML values reaches it through DataFormItemLengthConverter.
 */
using DevExpress.XamarinForms.DataForm.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    [TypeConverter(typeof(DataFormItemLengthConverter))]
    public struct DataFormItemLength {
        public DataFormItemLength(double value) : this(value, DataFormItemLengthUnitType.Absolute) { }
        public DataFormItemLength(double value, DataFormItemLengthUnitType unitType) {
            Value = value;
            UnitType = unitType;
        }
        public double Value { get; }
        public DataFormItemLengthUnitType UnitType { get; }
    }
}
