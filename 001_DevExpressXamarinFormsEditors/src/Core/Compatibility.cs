/*
 * Returns the class-level attributes of an object's runtime type, inherited ones included, as a
 * read-only list, using the same GetAttributes call shape as System.ComponentModel.TypeDescriptor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Compatibility.System.ComponentModel {
    public class AttributeCollection : ReadOnlyCollection<Attribute> {
        public AttributeCollection(IList<Attribute> attributes) : base(attributes) {
        }
    }
    public static class TypeDescriptor {
        public static AttributeCollection GetAttributes(object component) {
            return new AttributeCollection(component.GetType().GetCustomAttributes(true).Cast<Attribute>().ToList());
        }
    }
}
