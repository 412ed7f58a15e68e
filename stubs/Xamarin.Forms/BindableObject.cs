// Stand-in for Xamarin.Forms (not served): BindableObject, BindableProperty and the value store behind them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed partial class BindableProperty
    {
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate void BindingPropertyChangingDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
        public delegate TPropertyType CoerceValueDelegate<TPropertyType>(BindableObject bindable, TPropertyType value);
        public delegate TPropertyType CreateDefaultValueDelegate<in TDeclarer, out TPropertyType>(TDeclarer bindable);

        public static readonly object UnsetValue = new object();

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; private set; }
        internal bool IsAttached;
        internal ValidateValueDelegate ValidateValue;
        internal BindingPropertyChangedDelegate PropertyChanged;
        internal BindingPropertyChangingDelegate PropertyChanging;
        internal CoerceValueDelegate CoerceValue;
        internal CreateDefaultValueDelegate DefaultValueCreator;

        /// <summary>
        /// Null propertyName, returnType or declaringType is not rejected here, nor a default value
        /// whose type does not match returnType; Xamarin.Forms throws an ArgumentException or
        /// ArgumentNullException for each of these.
        /// </summary>
        BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
            ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
            CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly = false, bool isAttached = false)
        {
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            PropertyName = propertyName;
            ReturnType = returnType;
            DeclaringType = declaringType;
            DefaultValue = defaultValue;
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode;
            ValidateValue = validateValue;
            PropertyChanged = propertyChanged;
            PropertyChanging = propertyChanging;
            CoerceValue = coerceValue;
            DefaultValueCreator = defaultValueCreator;
            IsReadOnly = isReadOnly;
            IsAttached = isAttached;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode = BindingMode.OneWayToSource,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true));

        [Obsolete("Create<> (generic) is obsolete as of version 2.1.0 and is no longer supported.")]
        public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate<TPropertyType> validateValue = null, BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null, BindingPropertyChangingDelegate<TPropertyType> propertyChanging = null,
            CoerceValueDelegate<TPropertyType> coerceValue = null, CreateDefaultValueDelegate<TDeclarer, TPropertyType> defaultValueCreator = null) where TDeclarer : BindableObject
        {
            var member = getter.Body as MemberExpression ?? throw new ArgumentException("getter must be a MemberExpression", nameof(getter));
            return new BindableProperty(member.Member.Name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode,
                validateValue == null ? null : (b, v) => validateValue(b, (TPropertyType)v),
                propertyChanged == null ? null : (b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n),
                propertyChanging == null ? null : (b, o, n) => propertyChanging(b, (TPropertyType)o, (TPropertyType)n),
                coerceValue == null ? null : (b, v) => coerceValue(b, (TPropertyType)v),
                defaultValueCreator == null ? null : b => defaultValueCreator((TDeclarer)b));
        }

        // Converts a value to ReturnType the way Forms does for SetValue (implicit/numeric conversions).
        internal bool TryConvert(ref object value)
        {
            if (value == null)
                return !ReturnType.IsValueType || Nullable.GetUnderlyingType(ReturnType) != null;
            Type valueType = value.GetType();
            Type type = Nullable.GetUnderlyingType(ReturnType) ?? ReturnType;
            if (type.IsAssignableFrom(valueType))
                return true;
            try
            {
                // Parsing a string into an enum and, below, any IConvertible change are accepted
                // here, including narrowing ones such as 1.7 to int and parsing such as "12" to
                // int. Xamarin.Forms converts only a fixed set of widening numeric pairs, a few
                // well-known type converters and implicit operators, and rejects the rest.
                if (type.IsEnum && (value is string s))
                {
                    value = Enum.Parse(type, s);
                    return true;
                }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type) && !type.IsEnum)
                {
                    value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                }
                if (type.IsEnum && value is IConvertible)
                {
                    value = Enum.ToObject(type, value);
                    return true;
                }
                MethodInfo cast = FindImplicit(type, valueType, type) ?? FindImplicit(valueType, valueType, type);
                if (cast != null)
                {
                    value = cast.Invoke(null, new[] { value });
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        static MethodInfo FindImplicit(Type on, Type from, Type to)
        {
            foreach (MethodInfo m in on.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from))
                    return m;
            return null;
        }

        public override string ToString() => PropertyName;
    }

    public sealed partial class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; }
    }

    public partial class PropertyChangingEventArgs : EventArgs
    {
        public PropertyChangingEventArgs(string propertyName) { PropertyName = propertyName; }
        public virtual string PropertyName { get; }
    }

    public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);

    public abstract partial class BindableObject : INotifyPropertyChanged
    {
        // One property's state in this object: its value and where it came from.
        internal sealed class Context
        {
            public object Value;
            public bool IsSet;          // set locally, from a style, a binding or a resource (not the default)
            public bool ManuallySet;    // set by SetValue/binding/resource, which a style does not override
            public bool DefaultCreated;
            public BindingExpression Binding;
        }

        readonly Dictionary<BindableProperty, Context> _properties = new Dictionary<BindableProperty, Context>();
        object _inheritedContext;
        bool _contextSetLocally;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.OnBindingContextPropertyChanged());

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => _contextSetLocally ? GetValue(BindingContextProperty) : _inheritedContext;
            set => SetValue(BindingContextProperty, value);
        }

        void OnBindingContextPropertyChanged()
        {
            ApplyBindings();
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable._contextSetLocally)
                return;
            if (ReferenceEquals(bindable._inheritedContext, value))
                return;
            bindable.OnPropertyChanging(nameof(BindingContext));
            bindable._inheritedContext = value;
            bindable.OnPropertyChanged(nameof(BindingContext));
            bindable.ApplyBindings();
            bindable.OnBindingContextChanged();
        }

        protected void ApplyBindings()
        {
            foreach (var pair in new List<KeyValuePair<BindableProperty, Context>>(_properties))
                if (pair.Value.Binding != null && pair.Key != BindingContextProperty)
                    pair.Value.Binding.Apply(BindingContext);
        }

        internal Context GetOrCreateContext(BindableProperty property)
        {
            if (!_properties.TryGetValue(property, out Context context))
            {
                context = new Context();
                if (property.DefaultValueCreator != null)
                {
                    context.Value = property.DefaultValueCreator(this);
                    context.DefaultCreated = true;
                }
                else
                    context.Value = property.DefaultValue;
                _properties[property] = context;
            }
            return context;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            if (property == BindingContextProperty && !_contextSetLocally)
                return _inheritedContext;
            if (_properties.TryGetValue(property, out Context context))
                return context.Value;
            if (property.DefaultValueCreator != null)
                return GetOrCreateContext(property).Value;
            return property.DefaultValue;
        }

        public bool IsSet(BindableProperty targetProperty)
            => _properties.TryGetValue(targetProperty, out Context context) && context.IsSet;

        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsReadOnly)
                throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetValueCore(property, value, clearOneWay: true, fromStyle: false);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value)
            => SetValueCore(propertyKey.BindableProperty, value, clearOneWay: false, fromStyle: false);

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetValueFromRenderer(BindableProperty property, object value)
            => SetValueCore(property, value, clearOneWay: false, fromStyle: false);

        internal void SetValueFromStyle(BindableProperty property, object value)
            => SetValueCore(property, value, clearOneWay: false, fromStyle: true);

        internal void SetValueCore(BindableProperty property, object value, bool clearOneWay, bool fromStyle, bool fromBinding = false)
        {
            if (property == null)
                throw new ArgumentNullException(nameof(property));
            // A value that cannot be converted throws here; Xamarin.Forms logs a warning and
            // returns without changing the value.
            if (!property.TryConvert(ref value))
                throw new ArgumentException($"Value of type {value?.GetType()} cannot be converted to {property.ReturnType} for {property.PropertyName}");
            if (property.ValidateValue != null && !property.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
            if (property.CoerceValue != null)
                value = property.CoerceValue(this, value);

            Context context = GetOrCreateContext(property);
            if (fromStyle && context.ManuallySet)
                return;
            if (!fromBinding)
            {
                if (clearOneWay && context.Binding != null && context.Binding.Mode != BindingMode.TwoWay && context.Binding.Mode != BindingMode.OneWayToSource)
                    RemoveBinding(property, context);
            }
            context.ManuallySet = !fromStyle;
            context.IsSet = true;
            if (property == BindingContextProperty)
            {
                object old = BindingContext;
                _contextSetLocally = true;
                StoreValue(property, context, old, value);
                return;
            }
            StoreValue(property, context, context.Value, value);
        }

        void StoreValue(BindableProperty property, Context context, object oldValue, object value)
        {
            bool same = Equals(oldValue, value) && (property != BindingContextProperty || ReferenceEquals(oldValue, value));
            if (same)
            {
                context.Value = value;
                return;
            }
            property.PropertyChanging?.Invoke(this, oldValue, value);
            OnPropertyChanging(property.PropertyName);
            context.Value = value;
            context.DefaultCreated = false;
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, oldValue, value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null)
                throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null)
                throw new ArgumentNullException(nameof(binding));
            Context context = GetOrCreateContext(targetProperty);
            if (context.Binding != null)
                context.Binding.Unapply();
            context.Binding = new BindingExpression(binding, this, targetProperty);
            context.Binding.Apply(targetProperty == BindingContextProperty ? _inheritedContext : BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            if (_properties.TryGetValue(property, out Context context))
                RemoveBinding(property, context);
        }

        void RemoveBinding(BindableProperty property, Context context)
        {
            context.Binding?.Unapply();
            context.Binding = null;
        }

        /// <summary>Used by the bindings: sets a value without removing the binding.</summary>
        internal void SetValueFromBinding(BindableProperty property, object value)
            => SetValueCore(property, value, clearOneWay: false, fromStyle: false, fromBinding: true);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }
}
