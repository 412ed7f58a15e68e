/*
 * Creates and caches platform views for data objects. Each one is built from a data template as
 * Xamarin.Forms content and then rendered through a renderer supplied by a subclass. RequestView
 * returns the cached view for a data object or builds a new one. New elements start with layout
 * disabled until EnableView or EnableViews switches it on for views that were handed out. Dispose
 * disposes every cached native view and clears both caches.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace DevExpress.XamarinForms.Editors.Internal {
    abstract class TemplatedViewProviderBase<TPlatformView, TVisualElementRenderer> : IDisposable
        where TPlatformView : IDisposable {
        /// <summary>
        /// Maps each native view back to its element so EnableView can re-enable the right element
        /// tree.
        /// </summary>
        readonly Dictionary<TPlatformView, VisualElement> templateToNativeCache = new Dictionary<TPlatformView, VisualElement>();
        /// <summary>
        /// Keyed by data object, so equal data objects share a single native view.
        /// </summary>
        readonly Dictionary<object, TPlatformView> templateCache = new Dictionary<object, TPlatformView>();
        readonly Element parent;
        readonly DataTemplate template;
        protected TemplatedViewProviderBase(Element parent, DataTemplate template, bool isContent) {
            IsContent = isContent;
            this.template = template;
            this.parent = parent;
        }
        protected bool IsContent { get; }
        protected abstract TVisualElementRenderer CreateRenderer(VisualElement element);
        protected abstract TPlatformView GetNativeView(TVisualElementRenderer renderer);
        VisualElement CreateContent(object dataObject) {
            var content = GetDataTemplate(template, dataObject).CreateContent();
            // A ViewCell template is unwrapped to its View; any other content must be a
            // VisualElement or the cast throws.
            VisualElement element = content is ViewCell viewCell ? viewCell.View : (VisualElement)content;
            // Layout is switched off until EnableView turns it back on.
            ToggleLayout(element, false);
            element.BindingContext = dataObject;
            element.Parent = parent;
            return element;
        }
        TPlatformView GetOrCreateView(object dataObject) {
            TPlatformView nativeView;
            if(templateCache.TryGetValue(dataObject, out nativeView))
                return nativeView;
            var element = CreateContent(dataObject);
            var renderer = CreateRenderer(element);
            nativeView = GetNativeView(renderer);
            templateCache[dataObject] = nativeView;
            templateToNativeCache[nativeView] = element;
            return nativeView;
        }
        public TPlatformView RequestView(object bindingContext) {
            return GetOrCreateView(bindingContext);
        }
        public void EnableViews(IList<TPlatformView> views) {
            foreach(var view in views)
                EnableView(view);
        }
        /// <summary>
        /// Views that were not created by this provider are ignored.
        /// </summary>
        public void EnableView(TPlatformView view) {
            VisualElement element;
            if(templateToNativeCache.TryGetValue(view, out element))
                ToggleLayout(element, true);
        }
        DataTemplate GetDataTemplate(DataTemplate selector, object item) {
            var templateSelector = selector as DataTemplateSelector;
            // Selectors are resolved recursively, with parent passed as the container, until a
            // plain template remains.
            return templateSelector == null ? selector : GetDataTemplate(templateSelector.SelectTemplate(item, parent), item);
        }
        /// <summary>
        /// Recurses through logical children and casts each one, so every logical child is expected
        /// to be a VisualElement.
        /// </summary>
        void ToggleLayout(VisualElement element, bool value) {
            element.IsNativeStateConsistent = value;
            element.IsPlatformEnabled = value;
            foreach(var child in element.LogicalChildren)
                ToggleLayout((VisualElement)child, value);
        }
        public void Dispose() {
            // Only the native views are disposed; the elements are just dropped from the cache.
            templateCache.Values.ForEach(it => it.Dispose());
            templateCache.Clear();
            templateToNativeCache.Clear();
        }
    }
}
