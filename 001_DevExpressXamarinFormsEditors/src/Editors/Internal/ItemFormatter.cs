/*
 * Turns an item into display text, either through its own ToString or through the value of a named
 * member. That value is read by an accessor that is built lazily and cached. The accessor comes
 * from the runtime type of the first item formatted after MemberName changes, and later items
 * reuse it until the name changes again.
 */
using System;
using DevExpress.XamarinForms.Core.Internal;
namespace DevExpress.XamarinForms.Editors.Internal {
    class ItemFormatter {
        PropertyAccessor propertyInfo;
        string memberName;
        bool needsUpdatePropertyInfo = true;
        public string MemberName {
            get { return memberName; }
            set {
                // Assigning the same name keeps the cached accessor, so no rebuild happens.
                if(object.Equals(memberName, value)) return;
                memberName = value;
                needsUpdatePropertyInfo = true;
            }
        }
        public string Format(object item) {
            if(item == null)
                return null;
            // With no member name the whole item is the text, so a null item still gives null.
            if(string.IsNullOrEmpty(MemberName))
                return item.ToString();
            var memberValue = GetMemberValue(item);
            return memberValue == null ? null : memberValue.ToString();
        }
        public object GetMemberValue(object obj) {
            if(needsUpdatePropertyInfo)
                UpdatePropertyInfo(obj);
            // If no accessor could be created, the member value and hence the formatted text are
            // null.
            return propertyInfo == null ? null : propertyInfo.GetValue(obj);
        }
        void UpdatePropertyInfo(object template) {
            propertyInfo = PropertyAccessor.Create(template.GetType(), MemberName, null);
            needsUpdatePropertyInfo = false;
        }
    }
}
