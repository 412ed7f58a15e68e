/*
 * Finds a property by name on a type through reflection. It tries the whole name as one property
 * first, then walks it as a dot-separated path, one property type at a time.
 */
using System;
using System.Reflection;

namespace DevExpress.XamarinForms.Editors.DataForm.Utils {
	static class PropertyInfoGetter {
		public static PropertyInfo GetPropertyInfo(Type objectType, string fieldName) {
			if(string.IsNullOrEmpty(fieldName))
				return null;
			var result = GetSimplePropertyInfo(objectType, fieldName);
			if(result != null)
				return result;
			return GetComplexPropertyInfo(objectType, fieldName);
		}
		static PropertyInfo GetComplexPropertyInfo(Type objectType, string fieldName) {
			var propertyChunks = fieldName.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
			// A name without dots was already tried as a plain name, and a name of only dots gives
			// no chunks, so either way the result is null.
			if(propertyChunks.Length <= 1)
				return null;

			PropertyInfo result = null;
			var propertyOwner = objectType;
			foreach(var chunk in propertyChunks) {
				result = GetSimplePropertyInfo(propertyOwner, chunk);
				if(result == null)
					return null;
				// The next chunk is looked up on this property's declared type, so for
				// "Address.City" City is sought on the Address property's type, and the last
				// chunk's PropertyInfo is returned.
				propertyOwner = result.PropertyType;
			}
			return result;
		}
		static PropertyInfo GetSimplePropertyInfo(Type objectType, string fieldName) {
			return objectType.GetProperty(fieldName);
		}
	}
}
