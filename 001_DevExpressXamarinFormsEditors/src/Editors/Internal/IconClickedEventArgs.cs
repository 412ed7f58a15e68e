/*
 * Event data naming which icon was clicked, fixed once in the constructor.
 */
using DevExpress.XamarinForms.Core.Themes;
using System;
namespace DevExpress.XamarinForms.Editors {
    internal class IconClickedEventArgs : EventArgs {
        public IconClickedEventArgs(IconType iconType) {
            IconType = iconType;
        }
        public IconType IconType { get; private set; }
    }
}
