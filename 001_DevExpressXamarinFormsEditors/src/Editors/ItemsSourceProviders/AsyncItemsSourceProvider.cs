/*
 * Supplies suggestions to an AutoCompleteEdit by raising SuggestionsRequested, whose handler
 * returns a delegate that produces the items. That delegate runs on a thread-pool task, and its
 * result goes to the editor's ItemsSource on the main thread. Each text change cancels the pending
 * timer and any running request. A user edit reaching CharacterCountThreshold characters then
 * starts a new request, either after RequestDelay milliseconds or at once. A lock-guarded count of
 * running requests decides when IsLoadingInProgress returns to false and when the current
 * CancellationTokenSource may be disposed, and results whose token was cancelled are dropped.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    public class AsyncItemsSourceProvider : ItemsSourceProviderBase {
        static readonly BindableRegistrar<AsyncItemsSourceProvider> registrar = BindableRegistrar.New<AsyncItemsSourceProvider>();
        /// <summary>
        /// With a value of 3, typing "ab" starts no request and "abc" does; empty text never
        /// requests, since it is handled before this check.
        /// </summary>
        public static readonly BindableProperty CharacterCountThresholdProperty = registrar
            .Create(p => p.CharacterCountThreshold)
            .WithDefaultValue(1)
            .AsProperty();
        /// <summary>
        /// Registered without a default; any value of zero or less runs the request at once, and a
        /// positive value is the timer delay in milliseconds.
        /// </summary>
        public static readonly BindableProperty RequestDelayProperty = registrar
            .Create(p => p.RequestDelay)
            .AsProperty();

        /// <summary>
        /// Source of the latest request's token. RunRequest replaces it, and CancelRequest or the
        /// last finishing request clears it.
        /// </summary>
        CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// One-shot timer; its callback runs on a thread-pool thread, so creating and disposing it
        /// is guarded by waitTimerLock.
        /// </summary>
        Timer waitTimer;
        /// <summary>
        /// Counts RequestItem runs whose completion continuation has not yet run; read and written
        /// only under runningRequestCountLock.
        /// </summary>
        int runningRequestsCount;
        object waitTimerLock = new object();
        object runningRequestCountLock = new object();

        public int CharacterCountThreshold {
            get { return (int)GetValue(CharacterCountThresholdProperty); }
            set { SetValue(CharacterCountThresholdProperty, value); }
        }
        public int RequestDelay {
            get { return (int)GetValue(RequestDelayProperty); }
            set { SetValue(RequestDelayProperty, value); }
        }
        public event EventHandler<SuggestionsRequestEventArgs> SuggestionsRequested;

        /// <summary>
        /// Manual mode leaves the loading indicator to this provider, which sets
        /// IsLoadingInProgress around each request.
        /// </summary>
        protected override void OnEditorSet() {
            base.OnEditorSet();
            Editor.LoadingProgressMode = LoadingProgressMode.Manual;
        }
        /// <summary>
        /// A submitted query abandons the pending delay and any running request, so no late
        /// suggestions reopen results, then closes the drop-down.
        /// </summary>
        protected override void OnEditorQuerySubmitted(object sender, EventArgs e) {
            StopTimer();
            CancelRequest();
            if(Editor.IsDropDownOpen)
                Editor.IsDropDownOpen = false;
        }
        /// <summary>
        /// Stopping and cancelling come before every other check, so even programmatic changes
        /// abandon the old search. Empty text also closes the drop-down and clears loading. Only
        /// UserInput starts a new request.
        /// </summary>
        protected override void OnEditorTextChanged(object sender, AutoCompleteEditTextChangedEventArgs e) {
            StopTimer();
            CancelRequest();
            if(string.IsNullOrEmpty(Editor.Text)) {
                if(Editor.IsLoadingInProgress || Editor.IsDropDownOpen) {
                    Editor.IsDropDownOpen = false;
                    Editor.IsLoadingInProgress = false;
                }
                return;
            }
            if(e.Reason != AutoCompleteEditTextChangeReason.UserInput)
                return;
            // Editor.Text is non-empty here, so the null fallback never applies.
            if((Editor.Text?.Length ?? 0) >= CharacterCountThreshold) { 
                if(RequestDelay > 0)
                    StartTimer();
                else
                    RunRequest();
            }
        }
        /// <summary>
        /// A period of 0 makes the timer fire once after RequestDelay milliseconds; the previous
        /// timer was already stopped by the caller.
        /// </summary>
        void StartTimer() {
            lock(waitTimerLock) {
                waitTimer = new Timer(SearchTimerCallback, null, RequestDelay, 0);
            }
        }
        /// <summary>
        /// Safe to call repeatedly; once the timer is null, later calls return at once.
        /// </summary>
        void StopTimer() {
            lock(waitTimerLock) {
                if(waitTimer == null)
                    return;
                waitTimer.Dispose();
                waitTimer = null;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread, so it disposes its own timer and then moves to the main
        /// thread, where the token source and editor are touched. Cancelling there drops any
        /// request started in the meantime.
        /// </summary>
        void SearchTimerCallback(object state) {
            StopTimer();
            Device.BeginInvokeOnMainThread(() => {
                CancelRequest();
                RunRequest();
            });
        }
        /// <summary>
        /// Cancels only while a request is running. With a count of 0, the source is left alone and
        /// the next RunRequest replaces it.
        /// </summary>
        void CancelRequest() {
            if(CancellationTokenSource == null) return;
            lock(runningRequestCountLock) {
                if(runningRequestsCount != 0) {
                    CancellationTokenSource.Cancel();
                    CancellationTokenSource.Dispose();
                    CancellationTokenSource = null;
                }
            }
        }
        /// <summary>
        /// If no handler is attached or the handler leaves Request null, nothing runs and
        /// IsLoadingInProgress is left unchanged.
        /// </summary>
        void RunRequest() {
            CancellationToken token;
            lock(runningRequestCountLock) {
                CancellationTokenSource = new CancellationTokenSource();
                token = CancellationTokenSource.Token;
            }
            var request = RaiseCreateAsyncItemsSourceRequest(token);
            if(request == null) return;
            RequestItem.Run(this, request, token);
        }
        /// <summary>
        /// All handlers share one args object, so when several subscribe, the last one to assign
        /// Request wins.
        /// </summary>
        Func<IEnumerable> RaiseCreateAsyncItemsSourceRequest(CancellationToken cancellationToken) {
            if(SuggestionsRequested == null) return null;
            SuggestionsRequestEventArgs e = new SuggestionsRequestEventArgs(Editor.Text, cancellationToken);
            SuggestionsRequested(this, e);
            return e.Request;
        }
        /// <summary>
        /// Captures the editor when created, so results go to that editor even if the provider is
        /// later attached to another one.
        /// </summary>
        private class RequestItem {
            public static void Run(AsyncItemsSourceProvider provider, Func<IEnumerable> request, CancellationToken token) {
                new RequestItem(provider, request, token).Run();
            }
            private RequestItem(AsyncItemsSourceProvider provider, Func<IEnumerable> request, CancellationToken token) {
                this.provider = provider;
                editor = provider.Editor;
                Request = request;
                Token = token;
            }
            readonly AsyncItemsSourceProvider provider;
            readonly AutoCompleteEdit editor;

            public Func<IEnumerable> Request { get; }
            public CancellationToken Token { get; }

            /// <summary>
            /// The count rises before the loading flag is set, so no completing request can clear
            /// the flag while this one is pending. If the token is cancelled before the task
            /// starts, the request delegate never runs. The token is checked both after the request
            /// and again on the main thread, because a newer edit may cancel in between.
            /// </summary>
            public void Run() {
                lock(provider.runningRequestCountLock)
                    provider.runningRequestsCount += 1;
                editor.IsLoadingInProgress = true;
                Task requestTask = Task.Run(() => {
                    IEnumerable result = Request();
                    if(Token.IsCancellationRequested)
                        return;
                    Device.BeginInvokeOnMainThread(() => {
                        if(Token.IsCancellationRequested) {
                            return;
                        }
                        // The count usually still includes this request here, so this reset takes
                        // effect only if the continuation has already decremented it; otherwise
                        // the continuation's own callback clears the flag.
                        editor.ItemsSource = result;
                        lock(provider.runningRequestCountLock) {
                            if(provider.runningRequestsCount == 0) {
                                editor.IsLoadingInProgress = false;
                            }
                        }
                    });
                }, Token);
                // The continuation has no options, so it runs after the request task completes, is
                // cancelled or faults.
                Task completeTask = requestTask.ContinueWith(t => {
                    _ = t.Exception; // a failed request shows no suggestions and ends loading like any other
                    lock(provider.runningRequestCountLock) {
                        // Only the last running request disposes the source, and only if it is
                        // still the one that issued this token; a newer request's source is left
                        // in place.
                        if(--provider.runningRequestsCount == 0 && provider.CancellationTokenSource != null && provider.CancellationTokenSource.Token == Token) {
                            provider.CancellationTokenSource.Dispose();
                            provider.CancellationTokenSource = null;
                        }
                    }
                    // Clears loading on the main thread only when no other request is still
                    // counted, covering cancelled and failed requests too.
                    Device.BeginInvokeOnMainThread(() => {
                        lock(provider.runningRequestCountLock) {
                            if(provider.runningRequestsCount == 0) {
                                editor.IsLoadingInProgress = false;
                            }
                        }
                    });
                });
                requestTask.ConfigureAwait(false);
                completeTask.ConfigureAwait(false);
            }
        }
    }
}
