/*
 * Wraps a PropertyInfo so callers can read and write a named property by reflection. Create is the
 * entry point, and it returns null instead of throwing when the property cannot be found.
 */
using System;
using System.Reflection;

namespace DevExpress.XamarinForms.Core.Internal {
    public class PropertyAccessor {
        readonly PropertyInfo propertyInfo;
        protected PropertyAccessor(Type objectType, string propertyName) {
            ObjectType = objectType;
            PropertyName = propertyName;
        }
        PropertyAccessor(Type objectType, PropertyInfo propertyInfo) : this(objectType, propertyInfo.Name) {
            this.propertyInfo = propertyInfo;
        }
        public static PropertyAccessor Create(Type objectType, string propertyName, PropertyInfo propertyInfo) {
            // An explicit PropertyInfo takes priority; otherwise GetRuntimeProperty looks up the
            // name, and a null or empty name skips the lookup.
            propertyInfo = propertyInfo ?? (string.IsNullOrEmpty(propertyName) ? null : objectType.GetRuntimeProperty(propertyName));
            return propertyInfo == null ? null : new PropertyAccessor(objectType, propertyInfo);
        }
        public Type ObjectType { get; }
        public string PropertyName { get; }
        public virtual Type PropertyType => propertyInfo.PropertyType;
        public virtual object GetValue(object obj) {
            return propertyInfo.GetValue(obj);
        }
        public virtual T GetValueGeneric<T>(object obj) {
            return (T)GetValue(obj);
        }
        public virtual void SetValue(object obj, object value) {
            // Properties without a setter are skipped silently instead of throwing.
            if(propertyInfo.CanWrite)
                propertyInfo.SetValue(obj, value);
        }
    }
}
