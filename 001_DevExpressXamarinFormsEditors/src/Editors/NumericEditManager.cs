/*
 * Keeps a nullable decimal value and its text in step, holding the value inside a min/max range
 * that can wrap around. Typed text enters through the Text setter, which parses it with a private
 * copy of the current culture, stores the corrected value and rewrites the text where the two
 * disagree. Value, MinValue, MaxValue and the step methods go the other way, through
 * InternalSetValueAndText. ValueChanged and TextChanged are raised while an isProcessing flag is
 * set, so a listener that writes Text back during them only stores the text without parsing it.
 * DecimalSeparator edits the culture itself, so parsing and formatting both follow it.
 */
using System;
using System.Globalization;
using System.Linq;

namespace DevExpress.XamarinForms.Editors
{
    internal class NumericEditManager
    {
        public event EventHandler TextChanged;
        public event EventHandler ValueChanged;
        #region Fields
        string text;
        decimal? value;
        decimal minValue;
        decimal maxValue;
        bool isProcessing;
        string decimalSeparator;
        CultureInfo culture;
        #endregion
        #region Properties
        public NumericEditManager()
        {
            value = decimal.Zero;
            minValue = decimal.MinValue;
            maxValue = decimal.MaxValue;
            // This is a new, writable CultureInfo with user overrides rather than the shared
            // current culture, so the DecimalSeparator setter may change its number format.
            culture = new CultureInfo(CultureInfo.CurrentCulture.Name, true);
            // decimalSeparator is still null at this point, so the setter always runs and fills
            // DecimalSeparatorChar; text is null, so nothing is rewritten.
            DecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
        }
        public CultureInfo Culture => culture;
        public bool AllowNullValue { get; set; }
        public string Text
        {
            get { return text; }
            set
            {
                if (text == value)
                    return;
                // Text that parses to the current value, or is just the separator, is kept exactly
                // as typed and raises no events. For example, "5.0" while the value is 5 is not
                // reformatted.
                if (CheckZeroSymbolInput(value))
                {
                    text = value;
                    return;
                }
                var backup = text;
                text = value;
                if (isProcessing)
                    return;
                var forceChange = false;
                // With a zero value, zeros are trimmed from both ends of text that contains the
                // separator, and a rewrite is forced. For example, "0.50" becomes ".5", parses to
                // 0.5, and the text is redrawn as "0.5".
                if (Value == 0)
                {
                    if (text.Contains(DecimalSeparator))
                        text = text.Trim('0');
                    forceChange = true;
                }
                bool hasSeparator = false;
                // A trailing separator is removed for parsing and restored afterwards. With "." as
                // the separator and a value of 3, typing "12." sets the value to 12 and rewrites
                // the text as "12.".
                if (text.LastOrDefault() == DecimalSeparatorChar)
                {
                    text = text.Trim(DecimalSeparatorChar);
                    hasSeparator = true;
                }
                decimal? newValue = ParseValue(text);
                if (newValue != null)
                {
                    forceChange |= InternalSetValue(newValue) || hasSeparator;
                    // Text that already matches the formatted value stays as typed. Clamping or a
                    // trailing separator forces a rewrite; for example, with a maximum of 100,
                    // "250" becomes "100".
                    if (!forceChange && newValue.Value.ToString(culture) == text.Trim(DecimalSeparatorChar))
                        return;
                    InternalSetText(hasSeparator && !text.Contains(DecimalSeparatorChar));
                }
                else
                {
                    // Empty input clears to null when nulls are allowed, unless the value is zero
                    // and a separator was typed; otherwise empty input becomes 0. Unparseable text
                    // is reverted and redrawn from the unchanged value.
                    if (string.IsNullOrWhiteSpace(text) && AllowNullValue && (Value != 0 || !hasSeparator))
                        InternalSetValueAndText(null, false);
                    else if (string.IsNullOrWhiteSpace(text))
                        InternalSetValueAndText(0, hasSeparator);
                    else
                    {
                        text = backup;
                        InternalSetText(false);
                    }
                }
            }
        }
        public decimal? Value
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                if (!value.HasValue && !AllowNullValue)
                    value = 0;
                InternalSetValueAndText(value);
            }
        }
        public decimal MinValue
        {
            get { return minValue; }
            set
            {
                // A new minimum above the current maximum is lowered to that maximum, so this
                // setter never causes a swap.
                value = Math.Min(value, maxValue);
                if (minValue == value)
                    return;
                minValue = value;
                CorrectMinMax();
                InternalSetValueAndText(this.value);
            }
        }
        public decimal MaxValue
        {
            get { return maxValue; }
            set
            {
                // There is no clamp here. A maximum below the minimum makes CorrectMinMax swap
                // them: with a minimum of 10, setting the maximum to 5 leaves a minimum of 5 and a
                // maximum of 10. The current value is then pulled into the new range.
                if (maxValue == value)
                    return;
                maxValue = value;
                CorrectMinMax();
                InternalSetValueAndText(this.value);
            }
        }
        public bool AllowLooping { get; set; }
        public string DecimalSeparator
        {
            get { return decimalSeparator; }
            set
            {
                if (decimalSeparator == value)
                    return;
                var oldSeparator = decimalSeparator;
                decimalSeparator = value;
                culture.NumberFormat.NumberDecimalSeparator = decimalSeparator;
                culture.NumberFormat.CurrencyDecimalSeparator = decimalSeparator;
                // Convert.ToChar accepts only a one-character string, so the separator must be
                // exactly one character.
                DecimalSeparatorChar = Convert.ToChar(decimalSeparator);
                if (!string.IsNullOrEmpty(text) && text.Contains(oldSeparator))
                {
                    // The existing text is re-parsed through the Text setter using the new
                    // separator, and then TextChanged is raised explicitly.
                    Text = text.Replace(oldSeparator, decimalSeparator);
                    TextChanged?.Invoke(this, new EventArgs());
                }
            }
        }
        public char DecimalSeparatorChar { get; private set; }
        public int SelectionStart { get; set; }
        bool CheckZeroSymbolInput(string newText)
        {
            if (string.IsNullOrEmpty(newText))
                return false;
            var parsed = ParseValue(newText);
            if (parsed != null)
            {
                if (parsed == value && !newText.Contains(DecimalSeparatorChar))
                    value = parsed;
                return value == parsed;
            }
            if (newText == DecimalSeparator)
                return true;
            return false;
        }
        #endregion
        #region Methods
        public void IncreaseValue(decimal stepValue, int maxDecimalDigitCount)
        {
            // When Value is null the sum is also null, and the Value setter returns early on equal
            // values, so stepping a null value does nothing.
            Value = Value + LimitDecimalDigitCount(stepValue, maxDecimalDigitCount);
        }
        public void DecreaseValue(decimal stepValue, int maxDecimalDigitCount)
        {
            Value = Value - LimitDecimalDigitCount(stepValue, maxDecimalDigitCount);
        }
        decimal LimitDecimalDigitCount(decimal limitedValue, int maxDecimalDigitCount)
        {
            // A negative digit count turns rounding off. Otherwise a step of 0.125 with 2 digits
            // becomes 0.13, because midpoints round away from zero.
            if (maxDecimalDigitCount < 0)
                return limitedValue;
            return Math.Round(limitedValue, maxDecimalDigitCount, MidpointRounding.AwayFromZero);
        }
        void CorrectMinMax()
        {
            if (minValue > maxValue)
            {
                var t = maxValue;
                maxValue = minValue;
                minValue = t;
            }
        }
        void InternalSetValueAndText(decimal? value, bool addDecimalSeparator = false)
        {
            InternalSetValue(value);
            InternalSetText(addDecimalSeparator);
        }
        /// <summary>
        /// Returns true when a null assignment changed the value, or when range correction altered
        /// a non-null value; the Text setter uses this to force a text rewrite. ValueChanged fires
        /// only on an actual change.
        /// </summary>
        bool InternalSetValue(decimal? newValue)
        {
            isProcessing = true;
            decimal correctedValue;
            if (newValue == null)
            {
                if (AllowNullValue)
                {
                    var changed = value != newValue;
                    value = null;
                    isProcessing = false;
                    if (changed)
                        ValueChanged?.Invoke(this, null);
                    return changed;
                }
                else
                    newValue = 0;
            }
            correctedValue = CorrectValue(newValue.Value, MinValue, MaxValue, AllowLooping);
            if (value != correctedValue)
            {
                value = correctedValue;
                ValueChanged?.Invoke(this, null);
            }
            isProcessing = false;
            return correctedValue != newValue;
        }
        void InternalSetText(bool addDecimalSeparator)
        {
            isProcessing = true;
            if (Value == null)
            {
                text = "";
                TextChanged?.Invoke(this, null);
                isProcessing = false;
                return;
            }
            text = Value == null ? string.Empty : Value.Value.ToString(culture);
            if (addDecimalSeparator && !text.Contains(DecimalSeparator))
                text += DecimalSeparator;
            TextChanged?.Invoke(this, null);
            isProcessing = false;
        }

        /// <summary>
        /// An out-of-range value snaps to the nearer bound, or to the opposite bound when looping.
        /// For a range of 0 to 10, 11 becomes 10 (0 when looping), and -1 becomes 0 (10 when
        /// looping).
        /// </summary>
        decimal CorrectValue(decimal value, decimal min, decimal max, bool allowLooping)
        {
            if (value < min)
            {
                if (allowLooping)
                    return max;
                else
                    return min;
            }
            else
            {
                if (value > max)
                {
                    if (allowLooping)
                        return min;
                    else
                        return max;
                }
            }
            return value;
        }
        #endregion
        internal void ClearText()
        {
            // Without nulls, the value falls back to 0 moved into the range. A minimum of 5 and
            // maximum of 10 gives 5; a minimum of -10 and maximum of -2 gives -2.
            if (AllowNullValue)
                InternalSetValueAndText(null);
            else
                InternalSetValueAndText(Math.Min(Math.Max(0, MinValue), MaxValue));
        }
        internal decimal? ParseValue(string text)
        {
            decimal result;
            // NumberStyles.Any also accepts signs, thousands separators, currency symbols,
            // parentheses and exponents. A failed parse returns null instead of throwing.
            if (decimal.TryParse(text, NumberStyles.Any, culture, out result))
                return result;
            return null;
        }
    }
}
