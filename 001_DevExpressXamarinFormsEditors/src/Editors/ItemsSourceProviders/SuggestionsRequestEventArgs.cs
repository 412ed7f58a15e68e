/*
 * Event data for SuggestionsRequested: the editor text and the request's cancellation token go in,
 * and the handler hands back a suggestions delegate.
 */
using System;
using System.Collections;
using System.Threading;
namespace DevExpress.XamarinForms.Editors {
    public class SuggestionsRequestEventArgs : EventArgs {
        public string Text { get; }
        public CancellationToken CancellationToken { get; }
        /// <summary>
        /// Leaving this null starts no request; a set delegate is invoked on a thread-pool task,
        /// and its result is dropped if the token is cancelled by then.
        /// </summary>
        public Func<IEnumerable> Request { get; set; }
        internal SuggestionsRequestEventArgs(string text, CancellationToken cancellationToken) {
            Text = text;
            CancellationToken = cancellationToken;
        }
    }
}
