/*
 * Holds theme values for the drop-down and affix look of an ItemsEditBase, and decides for each
 * property whether the editor's own value or the style's value applies. Each style property is a
 * bindable property read and written through GetValue and SetValue. Each Actual* getter checks
 * IsSet on the owner's matching property: a value set on the editor wins, otherwise the style
 * value is returned. The typed owner is cast once from the base class's owner and then cached.
 */
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
    public abstract class ItemsEditBaseStyle : EditBaseStyle {
        /// <summary>
        /// The registrar is typed to this class and is shared by every property field below, each
        /// created from a lambda naming the CLR property it backs.
        /// </summary>
        static readonly BindableRegistrar<ItemsEditBaseStyle> registrar = BindableRegistrar.New<ItemsEditBaseStyle>();
        public static readonly BindableProperty DropDownBackgroundColorProperty = registrar.Create(it => it.DropDownBackgroundColor).AsProperty();
        public static readonly BindableProperty DropDownItemTextColorProperty = registrar.Create(it => it.DropDownItemTextColor).AsProperty();
        public static readonly BindableProperty DropDownSelectedItemBackgroundColorProperty = registrar.Create(it => it.DropDownSelectedItemBackgroundColor).AsProperty();
        public static readonly BindableProperty DropDownSelectedItemTextColorProperty = registrar.Create(it => it.DropDownSelectedItemTextColor).AsProperty();
        public static readonly BindableProperty DropDownItemFontSizeProperty = registrar.Create(it => it.DropDownItemFontSize).AsProperty();
        public static readonly BindableProperty AffixColorProperty = registrar.Create(it => it.AffixColor).AsProperty();
        public static readonly BindableProperty DisabledAffixColorProperty = registrar.Create(it => it.DisabledAffixColor).AsProperty();
        public static readonly BindableProperty AffixIndentProperty = registrar.Create(it => it.AffixIndent).AsProperty();
        public static readonly BindableProperty AffixFontSizeProperty = registrar.Create(it => it.AffixFontSize).AsProperty();
        /// <summary>
        /// Typed cache for the owner; stays null until the OwnerEdit getter first runs.
        /// </summary>
        private ItemsEditBase ownerEdit;

        /// <summary>
        /// Only hands the owner to the base constructor; the typed field is filled lazily, not
        /// here.
        /// </summary>
        protected ItemsEditBaseStyle(ItemsEditBase ownerEdit) : base(ownerEdit) {
        }

        public Color DropDownBackgroundColor {
            get { return (Color)GetValue(DropDownBackgroundColorProperty); }
            set { SetValue(DropDownBackgroundColorProperty, value); }
        }
        public Color DropDownItemTextColor {
            get { return (Color)GetValue(DropDownItemTextColorProperty); }
            set { SetValue(DropDownItemTextColorProperty, value); }
        }
        public Color DropDownSelectedItemBackgroundColor {
            get { return (Color)GetValue(DropDownSelectedItemBackgroundColorProperty); }
            set { SetValue(DropDownSelectedItemBackgroundColorProperty, value); }
        }
        public Color DropDownSelectedItemTextColor {
            get { return (Color)GetValue(DropDownSelectedItemTextColorProperty); }
            set { SetValue(DropDownSelectedItemTextColorProperty, value); }
        }
        /// <summary>
        /// The converter lets a named size or a number written in XAML become the double this
        /// property stores.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double DropDownItemFontSize {
            get { return (double)GetValue(DropDownItemFontSizeProperty); }
            set { SetValue(DropDownItemFontSizeProperty, value); }
        }
        public Color AffixColor {
            get { return (Color)GetValue(AffixColorProperty); }
            set { SetValue(AffixColorProperty, value); }
        }
        public Color DisabledAffixColor {
            get { return (Color)GetValue(DisabledAffixColorProperty); }
            set { SetValue(DisabledAffixColorProperty, value); }
        }
        public double AffixIndent {
            get { return (double)GetValue(AffixIndentProperty); }
            set { SetValue(AffixIndentProperty, value); }
        }
        [TypeConverter(typeof(FontSizeConverter))]
        public double AffixFontSize {
            get { return (double)GetValue(AffixFontSizeProperty); }
            set { SetValue(AffixFontSizeProperty, value); }
        }

        /// <summary>
        /// The choice is made again on every read, with no caching: if the editor's
        /// DropDownBackgroundColor is set, e.g. to red, red is returned even when the style holds
        /// another color; otherwise the style's value shows through. Every Actual* getter below
        /// keeps this rule.
        /// </summary>
        public Color ActualDropDownBackgroundColor => OwnerEdit.IsSet(ItemsEditBase.DropDownBackgroundColorProperty) ? OwnerEdit.DropDownBackgroundColor : DropDownBackgroundColor;
        public Color ActualDropDownItemTextColor => OwnerEdit.IsSet(ItemsEditBase.DropDownItemTextColorProperty) ? OwnerEdit.DropDownItemTextColor : DropDownItemTextColor;
        public Color ActualDropDownSelectedItemBackgroundColor => OwnerEdit.IsSet(ItemsEditBase.DropDownSelectedItemBackgroundColorProperty) ? OwnerEdit.DropDownSelectedItemBackgroundColor : DropDownSelectedItemBackgroundColor;
        public Color ActualDropDownSelectedItemTextColor => OwnerEdit.IsSet(ItemsEditBase.DropDownSelectedItemTextColorProperty) ? OwnerEdit.DropDownSelectedItemTextColor : DropDownSelectedItemTextColor;
        /// <summary>
        /// Example: a style font size of 14 with the editor's size set to 18 gives 18; with nothing
        /// set on the editor, 14.
        /// </summary>
        public double ActualDropDownItemFontSize => OwnerEdit.IsSet(ItemsEditBase.DropDownItemFontSizeProperty) ? OwnerEdit.DropDownItemFontSize : DropDownItemFontSize;
        public Color ActualAffixColor => OwnerEdit.IsSet(ItemsEditBase.AffixColorProperty) ? OwnerEdit.AffixColor : AffixColor;
        public Color ActualDisabledAffixColor => OwnerEdit.IsSet(ItemsEditBase.DisabledAffixColorProperty) ? OwnerEdit.DisabledAffixColor : DisabledAffixColor;
        public double ActualAffixIndent => OwnerEdit.IsSet(ItemsEditBase.AffixIndentProperty) ? OwnerEdit.AffixIndent : AffixIndent;
        public double ActualAffixFontSize => OwnerEdit.IsSet(ItemsEditBase.AffixFontSizeProperty) ? OwnerEdit.AffixFontSize : AffixFontSize;

        /// <summary>
        /// The constructor takes an ItemsEditBase and passes it to the base, so the cast expects
        /// that type; the result is kept in ownerEdit, so later reads skip the base lookup and the
        /// cast. This member hides the base OwnerEdit with a more specific type.
        /// </summary>
        protected ItemsEditBase OwnerEdit => ownerEdit ?? (ownerEdit = (ItemsEditBase)base.OwnerEdit);
    }
}
