/*
 * Base for providers attached to an AutoCompleteEdit. Assigning Editor unhooks the TextChanged and
 * QuerySubmitted handlers from the previous editor and hooks them onto the new one, through the
 * overridable OnEditorRemoved and OnEditorSet.
 */
using System;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    [System.ComponentModel.DesignTimeVisible(false)]
    public abstract class ItemsSourceProviderBase : BindableObject {
        AutoCompleteEdit editor;

        protected internal AutoCompleteEdit Editor {
            get { return editor; }
            internal set {
                // Reassigning the same editor does nothing, so handlers are never subscribed
                // twice.
                if(editor == value) return;
                if(editor != null)
                    OnEditorRemoved();
                editor = value;
                if(editor != null)
                    OnEditorSet();
            }
        }

        /// <summary>
        /// Overrides must call base, or the text and submit handlers are never attached.
        /// </summary>
        protected virtual void OnEditorSet() {
            Editor.TextChanged += OnEditorTextChanged;
            Editor.QuerySubmitted += OnEditorQuerySubmitted;
        }
        /// <summary>
        /// Runs before the field is replaced, so Editor still returns the old editor here.
        /// </summary>
        protected virtual void OnEditorRemoved() {
            Editor.TextChanged -= OnEditorTextChanged;
            Editor.QuerySubmitted -= OnEditorQuerySubmitted;
        }
        protected abstract void OnEditorTextChanged(object sender, AutoCompleteEditTextChangedEventArgs e);
        protected abstract void OnEditorQuerySubmitted(object sender, EventArgs e);

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
        }
    }
}
