/*
 * Static helpers that let internal code set the date and time editors' show-dialog flags and time
 * format, finish an edit, and decide whether a time format mode means a 24-hour clock.
 */
using System;
using System.Linq;
using DevExpress.XamarinForms.Editors.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors.Internal {
    using System.Globalization;
    public static class EditorsHelper {
        /// <summary>
        /// Read once in the static constructor from the platform culture service; null when no
        /// service could answer, which sends Auto mode to the culture's pattern instead.
        /// </summary>
        static bool? is24CultureFormat;
        static EditorsHelper(){
            is24CultureFormat = PlatformCultureFormat.Is24HourFormatCulture;
        }
        public static void UpdateValueOnFocus(DateEdit edit, bool value) {
            edit.SetDateOnShowDialog = value;
        }
        public static void UpdateValueOnFocus(TimeEdit edit, bool value) {
            edit.SetTimeOnShowDialog = value;
        }
        public static void FinishEdit(EditBase editor) {
            editor.FinishEdit();
        }
        public static void SetFormat(TimeEdit edit, string value) {
            edit.Format = value;
        }
        public static bool GetIs24HourFormat(TimeFormatMode timeFormatMode) {
            bool result = timeFormatMode == TimeFormatMode.HourFormat24;
            // In Auto mode a ShortTimePattern such as "HH:mm" contains "H" and gives true, while
            // "h:mm tt" has only lowercase "h" and gives false.
            if(timeFormatMode == TimeFormatMode.Auto) 
                result = is24CultureFormat ?? System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
            return result;
        }
    }
}
