// Stand-in for Xamarin.Forms (not served): bindings ({Binding Path}) on INotifyPropertyChanged sources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public partial interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract partial class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
    }

    public sealed partial class Binding : BindingBase
    {
        public const string SelfPath = ".";

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        {
            Path = path;
            Mode = mode;
            Converter = converter;
            ConverterParameter = converterParameter;
            StringFormat = stringFormat;
            Source = source;
        }

        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
    }

    // The live link between one target property and its source path.
    internal sealed partial class BindingExpression
    {
        sealed class Part
        {
            public string Name;     // property name or null for a pure indexer
            public string Index;    // indexer argument or null
            public INotifyPropertyChanged Listened;
            public PropertyChangedEventHandler Handler;
        }

        readonly BindingBase _binding;
        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly List<Part> _parts = new List<Part>();
        object _context;
        public bool Applying;

        public BindingExpression(BindingBase binding, BindableObject target, BindableProperty property)
        {
            _binding = binding;
            _target = target;
            _property = property;
            Mode = binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
            string path = (binding as Binding)?.Path?.Trim() ?? SelfPathString;
            if (path.Length == 0 || path == Binding.SelfPath)
                return;
            foreach (string raw in path.Split('.'))
            {
                string piece = raw.Trim();
                while (piece.Length > 0)
                {
                    int lb = piece.IndexOf('[');
                    if (lb < 0)
                    {
                        _parts.Add(new Part { Name = piece });
                        break;
                    }
                    if (lb > 0)
                        _parts.Add(new Part { Name = piece.Substring(0, lb) });
                    int rb = piece.IndexOf(']', lb);
                    _parts.Add(new Part { Index = piece.Substring(lb + 1, rb - lb - 1) });
                    piece = piece.Substring(rb + 1);
                }
            }
        }

        const string SelfPathString = ".";

        public BindingMode Mode { get; }

        object Source => (_binding as Binding)?.Source ?? _context;

        public void Apply(object context)
        {
            _context = context;
            Unlisten();
            if (Mode == BindingMode.OneWayToSource)
            {
                Listen(Source);
                UpdateSource(_target.GetValue(_property));
                return;
            }
            ApplyToTarget(Mode != BindingMode.OneTime);
        }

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
            {
                var b = _binding as Binding;
                if (b?.Converter != null)
                    value = b.Converter.Convert(value, _property.ReturnType, b.ConverterParameter, CultureInfo.CurrentUICulture);
                if (_binding.StringFormat != null && value != BindableProperty.UnsetValue)
                    value = string.Format(_binding.StringFormat, value);
                if (value == BindableProperty.UnsetValue)
                    value = DefaultOf();
                value = ConvertTo(value, _property);
            }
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

        public void UpdateSource(object value)
        {
            if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource)
                return;
            object obj = Source;
            if (obj == null || _parts.Count == 0)
                return;
            for (int i = 0; i < _parts.Count - 1; i++)
                if (!TryGetPart(obj, _parts[i], out obj) || obj == null)
                    return;
            Part last = _parts[_parts.Count - 1];
            var b = _binding as Binding;
            Type type = GetPartType(obj, last);
            if (b?.Converter != null)
                value = b.Converter.ConvertBack(value, type, b.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == BindableProperty.UnsetValue)
                return;
            if (type != null && value != null && !type.IsInstanceOfType(value))
            {
                try
                {
                    Type t = Nullable.GetUnderlyingType(type) ?? type;
                    value = t.IsEnum ? Enum.Parse(t, value.ToString()) : System.Convert.ChangeType(value, t, CultureInfo.CurrentCulture);
                }
                catch (Exception)
                {
                    return;
                }
            }
            Applying = true;
            try
            {
                SetPart(obj, last, value);
            }
            finally
            {
                Applying = false;
            }
        }

        static Type GetPartType(object obj, Part part)
        {
            if (part.Name != null)
                return obj.GetType().GetProperty(part.Name, BindingFlags.Public | BindingFlags.Instance)?.PropertyType;
            PropertyInfo indexer = FindIndexer(obj.GetType());
            return indexer?.PropertyType;
        }

        static PropertyInfo FindIndexer(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.GetIndexParameters().Length == 1)
                    return p;
            return null;
        }

        static bool TryGetPart(object obj, Part part, out object value)
        {
            value = null;
            if (obj == null)
                return false;
            Type type = obj.GetType();
            if (part.Name != null)
            {
                PropertyInfo p = GetProperty(type, part.Name);
                if (p == null)
                    return false;
                value = p.GetValue(obj);
                return true;
            }
            if (obj is IList list && int.TryParse(part.Index, out int i))
            {
                if (i < 0 || i >= list.Count)
                    return false;
                value = list[i];
                return true;
            }
            PropertyInfo indexer = FindIndexer(type);
            if (indexer == null)
                return false;
            Type argType = indexer.GetIndexParameters()[0].ParameterType;
            try
            {
                value = indexer.GetValue(obj, new[] { System.Convert.ChangeType(part.Index, argType, CultureInfo.InvariantCulture) });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static PropertyInfo GetProperty(Type type, string name)
        {
            try
            {
                return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            }
            catch (AmbiguousMatchException)
            {
                for (Type t = type; t != null; t = t.BaseType)
                {
                    PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (p != null)
                        return p;
                }
                return null;
            }
        }

        static void SetPart(object obj, Part part, object value)
        {
            if (part.Name != null)
            {
                PropertyInfo p = GetProperty(obj.GetType(), part.Name);
                if (p != null && p.CanWrite)
                    p.SetValue(obj, value);
                return;
            }
            if (obj is IList list && int.TryParse(part.Index, out int i))
            {
                list[i] = value;
                return;
            }
            PropertyInfo indexer = FindIndexer(obj.GetType());
            if (indexer != null && indexer.CanWrite)
                indexer.SetValue(obj, value, new[] { System.Convert.ChangeType(part.Index, indexer.GetIndexParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
        }

        void Listen(object obj)
        {
            for (int i = 0; i < _parts.Count && obj != null; i++)
            {
                Part part = _parts[i];
                if (obj is INotifyPropertyChanged npc)
                {
                    string name = part.Name ?? "Item[]";
                    part.Listened = npc;
                    part.Handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || (part.Name == null && e.PropertyName.StartsWith("Item", StringComparison.Ordinal)))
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
            if (Mode == BindingMode.OneWayToSource)
                Listen(Source);
            else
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
