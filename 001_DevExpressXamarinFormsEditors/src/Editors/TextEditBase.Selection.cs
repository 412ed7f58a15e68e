/*
 * Selection and text-change plumbing for text editors. SetSelection and SelectAll do not change
 * state themselves; they raise the internal SelectionSet event with a start and a length for a
 * listener to apply. A text change raises TextChanged first and then runs the bound command.
 */
using System;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    public abstract partial class TextEditBase {
        /// <summary>
        /// Set to true by the constructor.
        /// </summary>
        internal bool SelectionOnFocus { get; set; }
        public TextEditBase() {
            SelectionOnFocus = true;
        }
        public event EventHandler TextChanged;
        public void SetSelection(int start, int length) {
            RaiseSelectionSet(start, length);
        }
        public void SetSelection(int start) {
            // Int32.MaxValue is passed as an unbounded length and carried unchanged in the event
            // args.
            RaiseSelectionSet(start, Int32.MaxValue);
        }
        public void SelectAll() {
            RaiseSelectionSet(0, Int32.MaxValue);
        }
        protected virtual void OnTextChanged() {
            TextChanged?.Invoke(this, EventArgs.Empty);
            // The event handlers run before the command executes.
            ExecuteCommand(TextChangedCommand, TextChangedCommandParameter);
        }
        internal event EventHandler<SelectionSetEventArgs> SelectionSet;
        void RaiseSelectionSet(int start, int length) {
            SelectionSet?.Invoke(this, new SelectionSetEventArgs(start, length));
        }
    }
    /// <summary>
    /// Immutable payload; its setters are private and only the constructor assigns them.
    /// </summary>
    class SelectionSetEventArgs : EventArgs {
        public int SelectionStart { get; private set; }
        public int SelectionLength { get; private set; }
        public SelectionSetEventArgs(int start, int length) {
            SelectionStart = start;
            SelectionLength = length;
        }
    }
}
