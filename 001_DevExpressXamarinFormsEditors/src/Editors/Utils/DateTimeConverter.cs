/*
 * Helpers for date and time editors. One method reduces a .NET standard DateTime format specifier
 * to a date-only format. The other two convert between a nullable TimeSpan and a nullable
 * DateTime, taking only hour and minute from the input and every other component from a reference
 * value.
 */
using Xamarin.Forms;
using System;

namespace DevExpress.XamarinForms.Editors {
    public class DateTimeConverter {
        public static string ConvertToDateFormat(string originalFormat) {
            // Standard specifiers that include a time become date patterns, e.g. "g" becomes short
            // date "d" and "F" becomes long date "D". Unlisted specifiers and custom formats pass
            // through unchanged.
            switch (originalFormat) {
                case "O":
                case "o":
                case "s":
                case "u":
                    return "yyyy-MM-dd";
                case "g":
                case "G":
                case "t":
                    return "d";
                case "f":
                case "F":
                case "U":
                case "T":
                    return "D";
                case "r":
                case "R":
                    return "ddd, dd MMM yyyy";
                default:
                    return originalFormat;
            }
        }
        public static TimeSpan? TimeSpanFromTime(DateTime? time, TimeSpan referencedTimeSpan) {
            if (!time.HasValue)
                return null;
            // Days, seconds and milliseconds come from the reference, e.g. 14:30 with
            // 1.08:05:07.250 gives 1.14:30:07.250.
            return new TimeSpan(referencedTimeSpan.Days, time.Value.Hour, time.Value.Minute, referencedTimeSpan.Seconds, referencedTimeSpan.Milliseconds);
        }
        public static DateTime? TimeFromTimeSpan(TimeSpan? timeSpan, DateTime referenceDate) {
            if (!timeSpan.HasValue)
                return null;
            // Hours is the 0–23 component, so any whole days in the span are dropped. The date and
            // seconds come from referenceDate.
            return new DateTime(referenceDate.Year, referenceDate.Month, referenceDate.Day, timeSpan.Value.Hours, timeSpan.Value.Minutes, referenceDate.Second, referenceDate.Millisecond);
        }
    }
}
