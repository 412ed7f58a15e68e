/*
 * Builds the display string for a nullable decimal in the current culture. The format is chosen in
 * order: an explicit display format, then a "0.#…" pattern capped at a digit count, then plain
 * culture ToString.
 */
namespace DevExpress.XamarinForms.Editors.Internal {
    using System;
    using System.Globalization;
    public static class NumericEditFormatter {
        /// <summary>
        /// -1 means no digit cap, so no pattern is built and ToString keeps every digit.
        /// </summary>
        const int unlimitedDecimalDigitCount = -1;
        public static string GetDisplayText(decimal? editorValue, string editorDisplayFormat) {
            return GetDisplayText(editorValue, unlimitedDecimalDigitCount, editorDisplayFormat);
        }
        public static string GetDisplayText(decimal? editorValue, int maxDecimalDigitCount, string editorDisplayFormat) {
            var culture = CultureInfo.CurrentCulture;
            if (!editorValue.HasValue) { return string.Empty; }
            decimal currentValue = editorValue.Value;
            string decimalFormat = null;
            if (maxDecimalDigitCount >= 0) {
                // A cap of 2 gives "0.##", so 3.456 shows as 3.46 and 3 shows as 3.
                decimalFormat = "0." + new String('#', maxDecimalDigitCount);
            }
            // A non-empty display format replaces any digit-count pattern.
            if (!string.IsNullOrEmpty(editorDisplayFormat)) {
                decimalFormat = editorDisplayFormat;
            }
            // Null input already returned an empty string above.
            return string.IsNullOrEmpty(decimalFormat) ? currentValue.ToString(culture) :
                DevExpress.Core.FormatStringConverter.GetFormattedValue(decimalFormat, currentValue, culture)?.ToString();
        }
    }
}
