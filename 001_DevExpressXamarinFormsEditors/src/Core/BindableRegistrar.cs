/*
 * Fluent helpers that declare Xamarin.Forms bindable properties from a getter lambda instead of a
 * string name. BindableRegistrar.New or the static Register takes an expression such as x =>
 * x.Text, and GetPropertyName extracts the member name from it. A BindablePropertyBuilder collects
 * the default value, default binding mode and changed/changing callbacks, then AsProperty or
 * AsReadOnlyProperty passes them to BindableProperty.Create or CreateReadOnly. BindingUtils does
 * the same name extraction in one call that exposes every BindableProperty.Create option.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Internal {
    public static class BindableRegistrar {
        public static BindableRegistrar<T> New<T>() where T : BindableObject {
            return new BindableRegistrar<T>();
        }
        internal static string GetPropertyName(LambdaExpression getter) {
            // A getter whose result is converted, such as x => (object)x.Age, arrives wrapped in a
            // Convert UnaryExpression, so its operand is unwrapped first. Any body that is then
            // not a member access, such as a method call, makes the cast throw
            // InvalidCastException.
            Expression body = getter.Body is UnaryExpression unary ? unary.Operand : getter.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
    public class BindableRegistrar<T> where T : BindableObject {
        public static BindablePropertyBuilder<T, TProperty> Register<TProperty>(Expression<Func<T, TProperty>> getter) {
            return new BindablePropertyBuilder<T, TProperty>(BindableRegistrar.GetPropertyName(getter));
        }
        /// <summary>
        /// Instance form of Register, for callers that hold a registrar from New; each call
        /// produces an independent builder.
        /// </summary>
        public BindablePropertyBuilder<T, TProperty> Create<TProperty>(Expression<Func<T, TProperty>> getter) {
            return Register(getter);
        }
    }
    public class BindablePropertyBuilder<T, TProperty> where T : BindableObject {
        readonly string name;
        TProperty defaultValue;
        /// <summary>
        /// Used when WithDefaultBinding is never called. The default value stays default(TProperty)
        /// unless WithDefaultValue sets it.
        /// </summary>
        BindingMode defaultBindingMode = BindingMode.OneWay;
        BindableProperty.BindingPropertyChangedDelegate changed;
        BindableProperty.BindingPropertyChangingDelegate changing;
        internal BindablePropertyBuilder(string name) {
            this.name = name;
        }
        public BindablePropertyBuilder<T, TProperty> WithDefaultValue(TProperty value) {
            defaultValue = value;
            return this;
        }
        public BindablePropertyBuilder<T, TProperty> WithDefaultBinding(BindingMode mode) {
            defaultBindingMode = mode;
            return this;
        }
        public BindablePropertyBuilder<T, TProperty> WhenChanged(Action<T> action) {
            // Handlers are combined with +=, so repeated WhenChanged or WhenChanging calls all
            // run, in the order they were added. Each wrapper casts the bindable to T and the old
            // and new values to TProperty.
            changed += (b, o, n) => action((T)b);
            return this;
        }
        public BindablePropertyBuilder<T, TProperty> WhenChanged(Action<T, TProperty, TProperty> action) {
            changed += (b, o, n) => action((T)b, (TProperty)o, (TProperty)n);
            return this;
        }
        public BindablePropertyBuilder<T, TProperty> WhenChanging(Action<T> action) {
            changing += (b, o, n) => action((T)b);
            return this;
        }
        /// <summary>
        /// Each call creates a separate BindableProperty from the builder's current settings and
        /// passes no validation delegate.
        /// </summary>
        public BindableProperty AsProperty() {
            return BindableProperty.Create(name, typeof(TProperty), typeof(T), defaultValue, defaultBindingMode, null, changed, changing);
        }
        /// <summary>
        /// Returns the key. The public read-only property is the key's BindableProperty, and
        /// writing the value requires the key.
        /// </summary>
        public BindablePropertyKey AsReadOnlyProperty() {
            return BindableProperty.CreateReadOnly(name, typeof(TProperty), typeof(T), defaultValue, defaultBindingMode, null, changed, changing);
        }
    }
    public class BindingUtils {
        public static BindingUtils Instance { get; } = new BindingUtils();
        public BindableProperty CreateBindableProperty<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> getter, TProperty defaultValue = default(TProperty),
            BindingMode defaultBindingMode = BindingMode.OneWay, BindableProperty.ValidateValueDelegate validateValue = null,
            BindableProperty.BindingPropertyChangedDelegate propertyChanged = null, BindableProperty.BindingPropertyChangingDelegate propertyChanging = null,
            BindableProperty.CoerceValueDelegate coerceValue = null, BindableProperty.CreateDefaultValueDelegate defaultValueCreator = null) {
            return BindableProperty.Create(BindableRegistrar.GetPropertyName(getter), typeof(TProperty), typeof(TOwner), defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
        }
        public BindablePropertyKey CreateBindablePropertyReadOnly<TOwner, TProperty>(Expression<Func<TOwner, TProperty>> getter, TProperty defaultValue = default(TProperty),
            BindingMode defaultBindingMode = BindingMode.OneWay, BindableProperty.ValidateValueDelegate validateValue = null,
            BindableProperty.BindingPropertyChangedDelegate propertyChanged = null, BindableProperty.BindingPropertyChangingDelegate propertyChanging = null) {
            return BindableProperty.CreateReadOnly(BindableRegistrar.GetPropertyName(getter), typeof(TProperty), typeof(TOwner), defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging);
        }
    }
    public interface IBindingContextParent {
        void ChildChanged(BindableObject oldObj, BindableObject newObj);
    }
}
