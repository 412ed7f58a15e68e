/*
 * Maps a property's type, or an editor attribute, to the data form item or editor kind used to
 * edit it. GetPropertyType unwraps Nullable<T> first, so nullable and plain value types map to the
 * same item. ResolvePropertyItem(Type) then checks enums and TimeSpan before switching on the type
 * code. Resolve works on a PropertyInfo's raw type with its own switch.
 */
using DevExpress.XamarinForms.DataForm.Internal;
using System;
using System.Reflection;

namespace DevExpress.XamarinForms.DataForm
{
    internal class EditorTypeResolver
    {
        /// <summary>
        /// Item creation is delegated to the attribute itself, so no type inspection happens on
        /// this path.
        /// </summary>
        public static DataFormItem ResolvePropertyItem(EditorDataTypeAttribute editorInfo) {
            return editorInfo.CreateItem();
        }
        /// <summary>
        /// Returns null for null input; for Nullable&lt;T&gt; returns T, for example int? becomes
        /// int; any other type comes back unchanged.
        /// </summary>
        public static Type GetPropertyType(Type originalType) {
            if(originalType == null)
                return null;
            Type propertyType = originalType;
            if(propertyType.IsGenericType && (propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))) {
                propertyType = (propertyType.GetGenericArguments())[0];
            }
            return propertyType;
        }
        public static DataFormItem ResolvePropertyItem(Type propertyType) {
            Type unwrappedType = GetPropertyType(propertyType);
            // Enum and TimeSpan are checked before the type code switch because it cannot tell
            // them apart: an enum reports its underlying integer code and would land on Numeric,
            // and TimeSpan reports Object and would land on Custom.
            if(unwrappedType.IsEnum)
                return new DataFormComboBoxItem();
            if(unwrappedType == typeof(TimeSpan))
                return new DataFormTimeItem();
            // Char and String share the text item, every integral and floating type, signed or
            // unsigned, shares the numeric item, and anything else, such as Guid or a class, falls
            // to the custom item.
            switch(Type.GetTypeCode(unwrappedType)) {
                case TypeCode.Char:
                case TypeCode.String:
                    return new DataFormTextItem();
                case TypeCode.Boolean:
                    return new DataFormSwitchItem();
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return new DataFormNumericItem();
                case TypeCode.DateTime:
                    return new DataFormDateItem();
                default:
                    return new DataFormCustomItem();
            }
        }
        /// <summary>
        /// Switches on the raw property type's code without unwrapping, so an int? property reports
        /// TypeCode.Object and maps to Custom, while an int-based enum reports Int32 and maps to
        /// Numeric.
        /// </summary>
        public static EditorType Resolve(PropertyInfo propertyInfo) {
            switch(Type.GetTypeCode(propertyInfo.PropertyType)) {
                case TypeCode.Char:
                case TypeCode.String:
                    return EditorType.Text;
                case TypeCode.Boolean:
                    return EditorType.Switch;
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return EditorType.Numeric;
                case TypeCode.DateTime:
                    return EditorType.Date;
                default:
                    return EditorType.Custom;
            }
        }
    }
}
