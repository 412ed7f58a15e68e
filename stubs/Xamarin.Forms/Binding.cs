// Stand-in for Xamarin.Forms (not served): bindings ({Binding Path}) on INotifyPropertyChanged sources.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract partial class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed partial class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public string Path { get; set; } = SelfPath;
    }

    // The live link between one target property and its source path.
    internal sealed partial class BindingExpression
    {
        sealed class Part
        {
            public string Name;     // property name
            public INotifyPropertyChanged Listened;
            public PropertyChangedEventHandler Handler;
        }

        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<Part> _parts = new List<Part>();
        object _context;
        public bool Applying;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            _target = target;
            _property = property;
            Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
            string path = (binding as Binding)?.Path?.Trim() ?? SelfPathString;
            if (path.Length == 0 || path == Binding.SelfPath)
                return;
            // Each piece is taken as a plain public property name. An indexer such as Items[0]
            // finds no property in this stub and gives the default, where Xamarin.Forms resolves
            // it.
            foreach (string raw in path.Split('.'))
            {
                string piece = raw.Trim();
                if (piece.Length > 0)
                    _parts.Add(new Part { Name = piece });
            }
        }

        const string SelfPathString = ".";

        public BindingMode Mode { get; }

        object Source => _context;

        public void Apply(object context)
        {
            _context = context;
            Unlisten();
            ApplyToTarget(Mode != BindingMode.OneTime);
        }

        /// <summary>
        /// Values flow only from source to target in this stub. TwoWay and OneWayToSource never
        /// write the target's value back to the source, and OneWayToSource still copies the source
        /// value to the target; Xamarin.Forms writes back for both modes and does not push to the
        /// target under OneWayToSource.
        /// </summary>
        void ApplyToTarget(bool listen)
        {
            object value = Source;
            bool ok = value != null || _parts.Count == 0;
            if (listen)
                Listen(Source);
            for (int i = 0; i < _parts.Count && ok; i++)
                ok = TryGetPart(value, _parts[i], out value) && (value != null || i == _parts.Count - 1);
            if (!ok)
                value = DefaultOf();
            else
                value = ConvertTo(value, _property);
            Applying = true;
            try
            {
                _target.SetValueFromBinding(_property, value);
            }
            finally
            {
                Applying = false;
            }
        }

        object DefaultOf() => _property.DefaultValueCreator != null ? _property.DefaultValueCreator(_target) : _property.DefaultValue;

        internal static object ConvertTo(object value, BindableProperty property)
        {
            if (value == null || property.ReturnType.IsInstanceOfType(value))
                return value;
            object v = value;
            if (property.TryConvert(ref v))
                return v;
            TypeConverter converter = TypeConversion.GetConverter(property.ReturnType);
            if (converter != null)
                return converter.ConvertFromInvariantString(value.ToString());
            if (property.ReturnType == typeof(string))
                return value.ToString();
            return value;
        }

        static bool TryGetPart(object obj, Part part, out object value)
        {
            value = null;
            if (obj == null)
                return false;
            Type type = obj.GetType();
            PropertyInfo p = GetProperty(type, part.Name);
            if (p == null)
                return false;
            value = p.GetValue(obj);
            return true;
        }

        static PropertyInfo GetProperty(Type type, string name)
            => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);

        void Listen(object obj)
        {
            for (int i = 0; i < _parts.Count && obj != null; i++)
            {
                Part part = _parts[i];
                if (obj is INotifyPropertyChanged npc)
                {
                    string name = part.Name;
                    part.Listened = npc;
                    part.Handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                            OnSourceChanged();
                    };
                    npc.PropertyChanged += part.Handler;
                }
                if (!TryGetPart(obj, part, out obj))
                    break;
            }
        }

        void OnSourceChanged()
        {
            if (Applying)
                return;
            Unlisten();
            ApplyToTarget(true);
        }

        void Unlisten()
        {
            foreach (Part part in _parts)
            {
                if (part.Listened != null)
                    part.Listened.PropertyChanged -= part.Handler;
                part.Listened = null;
                part.Handler = null;
            }
        }

        public void Unapply()
        {
            Unlisten();
            _context = null;
        }
    }
}
