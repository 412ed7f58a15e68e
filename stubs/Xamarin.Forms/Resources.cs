// Stand-in for Xamarin.Forms (not served): ResourceDictionary (with change notification), Style and Setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += OnMergedChanged;
        }

        /// <summary>Raised when a value of this dictionary or of a merged one is added, replaced or removed.</summary>
        internal event EventHandler ValuesChanged;

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        void OnMergedChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ResourceDictionary d in e.OldItems)
                    d.ValuesChanged -= OnMergedValuesChanged;
            if (e.NewItems != null)
                foreach (ResourceDictionary d in e.NewItems)
                    d.ValuesChanged += OnMergedValuesChanged;
            OnValuesChanged();
        }

        void OnMergedValuesChanged(object sender, EventArgs e) => OnValuesChanged();

        void OnValuesChanged() => ValuesChanged?.Invoke(this, EventArgs.Empty);

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
            OnValuesChanged();
        }

        public void Add(Style style)
        {
            if (string.IsNullOrEmpty(style.Class))
                Add(style.TargetType.FullName, style);
            else
                Add(Style.StyleClassPrefix + style.Class, style);
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out object value))
                    return value;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set
            {
                _inner[index] = value;
                OnValuesChanged();
            }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value))
                return true;
            for (int i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value))
                    return true;
            return false;
        }

        public bool ContainsKey(string key) => _inner.ContainsKey(key);

        public bool Remove(string key)
        {
            bool removed = _inner.Remove(key);
            if (removed)
                OnValuesChanged();
            return removed;
        }

        public void Clear()
        {
            _inner.Clear();
            OnValuesChanged();
        }

        public int Count => _inner.Count;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Setters")]
    public sealed partial class Style
    {
        internal const string StyleClassPrefix = "Xamarin.Forms.StyleClass.";

        public Style(Type targetType)
        {
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
        }

        public Type TargetType { get; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }

        internal void Apply(BindableObject target)
        {
            Style basedOn = BasedOn;
            if (basedOn == null && BaseResourceKey != null && target is Element e && e.TryFindResource(BaseResourceKey, out object o))
                basedOn = o as Style;
            basedOn?.Apply(target);
            foreach (Setter setter in Setters)
                setter.Apply(target);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (Setter setter in Setters)
                setter.Unapply(target);
            BasedOn?.Unapply(target);
        }
    }

    [ContentProperty("Value")]
    public sealed partial class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal void Apply(BindableObject target)
        {
            if (Property == null)
                return;
            if (TargetName != null && target is Element root)
                target = root.FindByName(TargetName) as BindableObject ?? target;
            object value = Value;
            if (value is BindingBase binding)
                target.SetBinding(Property, binding);
            else if (value is DynamicResource dynamic && target is Element element)
                element.SetDynamicResource(Property, dynamic.Key);
            else
                target.SetValueFromStyle(Property, TypeConversion.ConvertTo(value, Property.ReturnType));
        }

        internal void Unapply(BindableObject target)
        {
            if (Property == null)
                return;
            if (Value is BindingBase)
                target.RemoveBinding(Property);
            else if (Value is DynamicResource && target is Element element)
                element.RemoveDynamicResource(Property);
            target.ClearValueCore(Property, fromStyle: true);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>What {DynamicResource Key} gives; a Setter holding one follows the resource.</summary>
    public partial class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }
}
