// Stand-in for Xamarin.Forms (not served): ResourceDictionary, Style and Setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public partial class ResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key))
                throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
        }

        /// <summary>
        /// A class style is stored itself under the prefixed key, so a second style of that class
        /// throws; Xamarin.Forms keeps a list of styles under that key instead.
        /// </summary>
        public void Add(Style style)
        {
            if (string.IsNullOrEmpty(style.Class))
                Add(style.TargetType.FullName, style);
            else
                Add(Style.StyleClassPrefix + style.Class, style);
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value))
                return true;
            for (int i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value))
                    return true;
            return false;
        }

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
        public bool CanCascade { get; set; }
        public string Class { get; set; }

        internal void Apply(BindableObject target)
        {
            foreach (Setter setter in Setters)
                setter.Apply(target);
        }
    }

    [ContentProperty("Value")]
    public sealed partial class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target)
        {
            if (Property == null)
                return;
            // Unlike Xamarin.Forms, a Binding or DynamicResource value is not linked here; only
            // strings are converted.
            object value = Value;
            target.SetValueFromStyle(Property, TypeConversion.ConvertTo(value, Property.ReturnType));
        }
    }
}

namespace Xamarin.Forms.Internals
{
    /// <summary>What {DynamicResource Key} gives.</summary>
    public partial class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }
}
