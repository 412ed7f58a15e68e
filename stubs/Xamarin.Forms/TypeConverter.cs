// Stand-in for Xamarin.Forms (not served): TypeConverter, TypeConverterAttribute, ContentPropertyAttribute.
// Files that import both System.ComponentModel and Xamarin.Forms write [TypeConverter(...)]; the global-namespace
// TypeConverterAttribute below (a Xamarin.Forms.TypeConverterAttribute) is found before either using, so the name is
// not ambiguous. Readers look for Xamarin.Forms.TypeConverterAttribute (it matches both).
using System;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract partial class TypeConverter
    {
        public abstract object ConvertFromInvariantString(string value);
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate
        | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter)]
    public partial class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; }

        public string ConverterTypeName { get; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed partial class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    // Conversions the stand-in itself needs (bindings, setters): TypeConverterAttribute on the type, enums, IConvertible.
    internal static class TypeConversion
    {
        public static TypeConverter GetConverter(MemberInfo member)
        {
            var attribute = member.GetCustomAttribute<TypeConverterAttribute>(true);
            if (attribute == null)
                return null;
            Type type = Type.GetType(attribute.ConverterTypeName);
            return type == null ? null : Activator.CreateInstance(type) as TypeConverter;
        }

        public static object ConvertTo(object value, Type type)
        {
            if (!(value is string s) || type == typeof(string) || type == typeof(object))
                return value;
            type = Nullable.GetUnderlyingType(type) ?? type;
            TypeConverter converter = GetConverter(type);
            if (converter != null)
                return converter.ConvertFromInvariantString(s);
            if (type.IsEnum)
                return Enum.Parse(type, s, true);
            if (typeof(IConvertible).IsAssignableFrom(type))
                return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            return value;
        }
    }
}

/// <summary>See the note at the top of this file.</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate
    | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Parameter)]
public sealed partial class TypeConverterAttribute : Xamarin.Forms.TypeConverterAttribute
{
    public TypeConverterAttribute(Type type) : base(type) { }
}
