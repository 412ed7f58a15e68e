/*
 * Immutable pair of an icon type and the name of a property that changed for that icon; both
 * values are set in the constructor.
 */
using DevExpress.XamarinForms.Core.Themes;
namespace DevExpress.XamarinForms.Editors {
    internal class IconPropertyChangedArgs {
        public IconType IconType { get; }
        public string PropertyName { get; }
        public IconPropertyChangedArgs(IconType iconType, string propertyName) {
            IconType = iconType;
            PropertyName = propertyName;
        }
    }
}
