/*
 * Provides an observable collection that batches its change notifications, and a helper that
 * applies either a composite or a bare .NET format string to a value.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;

namespace DevExpress.Core {
    public class ObservableCollectionCore<T> : ObservableCollection<T> {
        int lockCount;
        bool changedWhileLocked;
        public bool IsLockUpdate => lockCount > 0;
        public void BeginUpdate() {
            lockCount++;
        }
        public void EndUpdate() {
            // Each nested BeginUpdate needs its own EndUpdate. Only the outermost EndUpdate raises
            // a single Reset, and only if something changed meanwhile: Begin, Begin, Add, End
            // raises nothing until the final End.
            if(--lockCount > 0 || !changedWhileLocked)
                return;
            changedWhileLocked = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            if(IsLockUpdate)
                changedWhileLocked = true;
            else
                base.OnCollectionChanged(e);
        }
    }
    public static class FormatStringConverter {
        public static object GetFormattedValue(string format, object value, CultureInfo culture) {
            if(string.IsNullOrEmpty(format))
                return value;
            // A format without braces is treated as a bare format specifier, so "0.00 kg" becomes
            // "{0:0.00 kg}".
            return string.Format(culture, format.Contains("{") ? format : "{0:" + format + "}", value);
        }
    }
}
