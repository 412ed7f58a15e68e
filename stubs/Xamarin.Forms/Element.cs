// Stand-in for Xamarin.Forms (not served): the element tree (Parent, LogicalChildren), names, dynamic resources.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public abstract partial class Element : BindableObject
    {
        static readonly ReadOnlyCollection<Element> s_empty = new ReadOnlyCollection<Element>(new Element[0]);
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element), null);

        Element _parent;

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ReadOnlyCollection<Element> LogicalChildren => new ReadOnlyCollection<Element>(new List<Element>(LogicalChildrenInternal));

        internal virtual IEnumerable<Element> LogicalChildrenInternal => s_empty;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value)
                    return;
                OnPropertyChanging();
                _parent = value;
                if (_parent != null)
                    SetInheritedBindingContext(this, _parent.BindingContext);
                else
                    SetInheritedBindingContext(this, null);
                OnParentSet();
                OnPropertyChanged();
            }
        }

        protected virtual void OnParentSet() { }

        protected virtual void OnChildAdded(Element child) => child.Parent = this;

        protected virtual void OnChildRemoved(Element child) => child.Parent = null;

        public IEnumerable<Element> Descendants()
        {
            var queue = new Queue<Element>(LogicalChildrenInternal);
            while (queue.Count > 0)
            {
                Element e = queue.Dequeue();
                yield return e;
                foreach (Element c in e.LogicalChildrenInternal)
                    queue.Enqueue(c);
            }
        }

        protected override void OnBindingContextChanged()
        {
            foreach (Element child in LogicalChildrenInternal)
                SetChildInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        protected virtual void SetChildInheritedBindingContext(Element child, object context) => SetInheritedBindingContext(child, context);

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e._parent)
            {
                INameScope scope = NameScope.GetNameScope(e);
                if (scope != null)
                    return scope.FindByName(name);
            }
            // With no name scope on this element or any parent this stub returns null, unlike
            // Xamarin.Forms, which throws InvalidOperationException because the element is not in
            // a name scope.
            return null;
        }

        // ---- dynamic resources ----

        public void SetDynamicResource(BindableProperty property, string key)
        {
            Context context = GetOrCreateContext(property);
            if (context.Binding != null)
                RemoveBinding(property);
            // The value is applied once here; nothing updates the property if the resource changes
            // or is added later, as Xamarin.Forms does for a dynamic resource.
            ApplyDynamicResource(property, key);
        }

        void ApplyDynamicResource(BindableProperty property, string key)
        {
            // TryFindResource looks only in the platform resources in this stub; Xamarin.Forms
            // first searches the Resources of this element, its parents and the application.
            if (!TryFindResource(key, out object value))
                return;
            SetValueCore(property, value, clearOneWay: false, fromStyle: false, fromBinding: true);
        }

        /// <summary>Looks a resource up in the platform's resources.</summary>
        internal bool TryFindResource(string key, out object value)
            => Device.Styles.SystemResources.TryGetValue(key, out value);
    }

    public static partial class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }
}

namespace Xamarin.Forms.Internals
{
    public partial interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public partial class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => _names.TryGetValue(name, out object o) ? o : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name))
                throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
    }
}
