/*
 * Holds one text-change reason value, fixed at construction and exposed read-only.
 */
namespace DevExpress.XamarinForms.Editors {
    public class AutoCompleteEditTextChangedEventArgs {
        public AutoCompleteEditTextChangeReason Reason { get; }
        /// <summary>
        /// Internal, so only code in this assembly can create instances.
        /// </summary>
        internal AutoCompleteEditTextChangedEventArgs(AutoCompleteEditTextChangeReason reason) {
            Reason = reason;
        }
    }
}
