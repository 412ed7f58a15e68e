/*
 * An abstract editor base that stores an item list, a display member, drop-down appearance,
 * keyboard and prefix/suffix settings as bindable properties. When ItemsSource changes, the new
 * value is pushed into one CollectionWrapper that lives as long as the editor. When DisplayMember
 * changes, the ItemFormatter gets the new member name and then ItemFormatterChanged is raised;
 * both handlers run inside ThreadUtils.RunSafe. Internal code reads the wrapper and the formatter
 * through internal properties, asks through IItemsController whether drop-down padding was
 * assigned, and gets a default theme style that is cast from the base and cached.
 */
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Native;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.Core.Utils;
using DevExpress.XamarinForms.Editors.Internal;
using DevExpress.XamarinForms.Editors.Themes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
    /// <summary>
    /// IItemsController.IsDropDownItemPaddingSet is implemented explicitly below, so it can only be
    /// reached through that interface.
    /// </summary>
    public abstract class ItemsEditBase : EditBase, IItemsController, IEditController {
        /// <summary>
        /// No default value is given, so ItemsSource starts as null, and the wrapper keeps a null
        /// collection until a source is assigned.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableRegistrar<ItemsEditBase>
            .Register<IEnumerable>((x => x.ItemsSource))
            .WhenChanged(x => x.OnItemsSourceChanged())
            .AsProperty();

        /// <summary>
        /// When DisplayMember changes, OnDisplayMemberChanged is called, which updates the
        /// formatter that turns items into text.
        /// </summary>
        public static readonly BindableProperty DisplayMemberProperty = BindableRegistrar<ItemsEditBase>
            .Register<string>((x => x.DisplayMember))
            .WhenChanged(x => x.OnDisplayMemberChanged())
            .AsProperty();

        /// <summary>
        /// ItemTemplate registers no change callback, so nothing in this class reacts when it is
        /// replaced.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty = BindableRegistrar<ItemsEditBase>
            .Register<DataTemplate>((x => x.ItemTemplate))
            .AsProperty();

        public static readonly BindableProperty IsDropDownOpenProperty = BindableRegistrar<ItemsEditBase>
            .Register<bool>((x => x.IsDropDownOpen))
            .WithDefaultValue(false)
            .AsProperty();

        public static readonly BindableProperty DropDownBackgroundColorProperty = BindableRegistrar<ItemsEditBase>
            .Register<Color>((t => t.DropDownBackgroundColor))
            .WithDefaultValue(Color.White)
            .AsProperty();

        public static readonly BindableProperty DropDownItemTextColorProperty = BindableRegistrar<ItemsEditBase>
            .Register<Color>((t => t.DropDownItemTextColor))
            .WithDefaultValue(Color.Black)
            .AsProperty();

        public static readonly BindableProperty DropDownSelectedItemBackgroundColorProperty = BindableRegistrar<ItemsEditBase>
            .Register<Color>((t => t.DropDownSelectedItemBackgroundColor))
            .WithDefaultValue(Color.LightGray)
            .AsProperty();

        public static readonly BindableProperty DropDownSelectedItemTextColorProperty = BindableRegistrar<ItemsEditBase>
            .Register<Color>((t => t.DropDownSelectedItemTextColor))
            .WithDefaultValue(Color.Black)
            .AsProperty();

        /// <summary>
        /// The default is NaN on all four sides. IsSet stays false while this registered default is
        /// in effect, so IsDropDownItemPaddingSet can tell an assigned padding from the default.
        /// </summary>
        public static readonly BindableProperty DropDownItemPaddingProperty = BindableRegistrar<ItemsEditBase>
            .Register<Thickness>((t => t.DropDownItemPadding))
            .WithDefaultValue(new Thickness(double.NaN))
            .AsProperty();

        /// <summary>
        /// The default size is 16. The FontSizeConverter on the CLR property also lets XAML give
        /// named sizes.
        /// </summary>
        public static readonly BindableProperty DropDownItemFontSizeProperty = BindableRegistrar<ItemsEditBase>
            .Register<double>((t => t.DropDownItemFontSize))
            .WithDefaultValue(16d)
            .AsProperty();

        public static readonly BindableProperty DropDownItemFontAttributesProperty = BindableRegistrar<ItemsEditBase>
            .Register<FontAttributes>((t => t.DropDownItemFontAttributes))
            .WithDefaultValue(FontAttributes.None)
            .AsProperty();

        public static readonly BindableProperty DropDownItemFontFamilyProperty = BindableRegistrar<ItemsEditBase>
            .Register<string>((t => t.DropDownItemFontFamily))
            .AsProperty();

        public static readonly BindableProperty KeyboardProperty = BindableRegistrar<ItemsEditBase>
            .Register<Keyboard>((t => t.Keyboard))
            .WithDefaultValue(Keyboard.Text)
            .AsProperty();

        /// <summary>
        /// The default is true, so by default the editor keeps focus after an item is chosen.
        /// </summary>
        public static readonly BindableProperty KeepFocusOnItemSelectionProperty = BindableRegistrar<ItemsEditBase>
            .Register<bool>((t => t.KeepFocusOnItemSelection))
            .WithDefaultValue(true)
            .AsProperty();

        /// <summary>
        /// The affix properties are created through BindingUtils, not BindableRegistrar, and use
        /// two-way binding. None of them registers a change callback here. Prefix and suffix
        /// default to an empty string.
        /// </summary>
        public static readonly BindableProperty SuffixProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.Suffix,
            string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty PrefixProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.Prefix,
            string.Empty, BindingMode.TwoWay);
        public static readonly BindableProperty AffixIndentProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.AffixIndent,
            0.0, BindingMode.TwoWay);
        public static readonly BindableProperty AffixFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.AffixFontAttributes,
            FontAttributes.None, BindingMode.TwoWay);
        public static readonly BindableProperty AffixFontSizeProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.AffixFontSize,
            0.0, BindingMode.TwoWay);
        public static readonly BindableProperty AffixFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.AffixFontFamily,
            (string)null, BindingMode.TwoWay);
        /// <summary>
        /// AffixColor and DisabledAffixColor both default to Transparent.
        /// </summary>
        public static readonly BindableProperty AffixColorProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.AffixColor,
            Color.Transparent, BindingMode.TwoWay);
        public static readonly BindableProperty DisabledAffixColorProperty = BindingUtils.Instance.CreateBindableProperty((ItemsEditBase t) => t.DisabledAffixColor,
            Color.Transparent, BindingMode.TwoWay);

        /// <summary>
        /// Starts as null and is filled the first time DefaultThemeStyle is read.
        /// </summary>
        private ItemsEditBaseStyle defaultThemeStyle;
        /// <summary>
        /// Created once per editor and never replaced, so anyone holding this instance sees each
        /// later ItemsSource assignment.
        /// </summary>
        readonly CollectionWrapper collectionWrapper = new CollectionWrapper();
        /// <summary>
        /// Also created once per editor. OnDisplayMemberChanged changes its MemberName in place
        /// instead of making a new formatter.
        /// </summary>
        readonly ItemFormatter itemFormatter = new ItemFormatter();

        public IEnumerable ItemsSource {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public DataTemplate ItemTemplate {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        public string DisplayMember {
            get { return (string)GetValue(DisplayMemberProperty); }
            set { SetValue(DisplayMemberProperty, value); }
        }
        public bool IsDropDownOpen {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public bool KeepFocusOnItemSelection {
            get { return (bool)GetValue(KeepFocusOnItemSelectionProperty); }
            set { SetValue(KeepFocusOnItemSelectionProperty, value); }
        }
        public Color DropDownBackgroundColor {
            get { return (Color)GetValue(DropDownBackgroundColorProperty); }
            set { SetValue(DropDownBackgroundColorProperty, value); }
        }
        public Color DropDownItemTextColor {
            get { return (Color)GetValue(DropDownItemTextColorProperty); }
            set { SetValue(DropDownItemTextColorProperty, value); }
        }
        /// <summary>
        /// FontSizeConverter turns XAML strings, either numbers or named sizes, into the double
        /// stored here.
        /// </summary>
        [TypeConverter(typeof(FontSizeConverter))]
        public double DropDownItemFontSize {
            get { return (double)GetValue(DropDownItemFontSizeProperty); }
            set { SetValue(DropDownItemFontSizeProperty, value); }
        }
        public FontAttributes DropDownItemFontAttributes {
            get { return (FontAttributes)GetValue(DropDownItemFontAttributesProperty); }
            set { SetValue(DropDownItemFontAttributesProperty, value); }
        }
        public string DropDownItemFontFamily {
            get { return (string)GetValue(DropDownItemFontFamilyProperty); }
            set { SetValue(DropDownItemFontFamilyProperty, value); }
        }
        public Thickness DropDownItemPadding {
            get { return (Thickness)GetValue(DropDownItemPaddingProperty); }
            set { SetValue(DropDownItemPaddingProperty, value); }
        }
        public Color DropDownSelectedItemBackgroundColor {
            get { return (Color)GetValue(DropDownSelectedItemBackgroundColorProperty); }
            set { SetValue(DropDownSelectedItemBackgroundColorProperty, value); }
        }
        public Color DropDownSelectedItemTextColor {
            get { return (Color)GetValue(DropDownSelectedItemTextColorProperty); }
            set { SetValue(DropDownSelectedItemTextColorProperty, value); }
        }

        public Keyboard Keyboard {
            get { return (Keyboard)GetValue(KeyboardProperty); }
            set { SetValue(KeyboardProperty, value); }
        }
        public string Suffix {
            get { return (string)GetValue(SuffixProperty); }
            set { SetValue(SuffixProperty, value); }
        }
        public string Prefix {
            get { return (string)GetValue(PrefixProperty); }
            set { SetValue(PrefixProperty, value); }
        }
        public double AffixIndent {
            get { return (double)GetValue(AffixIndentProperty); }
            set { SetValue(AffixIndentProperty, value); }
        }
        public FontAttributes AffixFontAttributes {
            get { return (FontAttributes)GetValue(AffixFontAttributesProperty); }
            set { SetValue(AffixFontAttributesProperty, value); }
        }
        [TypeConverter(typeof(FontSizeConverter))]
        public double AffixFontSize {
            get { return (double)GetValue(AffixFontSizeProperty); }
            set { SetValue(AffixFontSizeProperty, value); }
        }
        public string AffixFontFamily {
            get { return (string)GetValue(AffixFontFamilyProperty); }
            set { SetValue(AffixFontFamilyProperty, value); }
        }
        public Color AffixColor {
            get { return (Color)GetValue(AffixColorProperty); }
            set { SetValue(AffixColorProperty, value); }
        }
        public Color DisabledAffixColor {
            get { return (Color)GetValue(DisabledAffixColorProperty); }
            set { SetValue(DisabledAffixColorProperty, value); }
        }

        /// <summary>
        /// The base style is cast on each read until a non-null value is cached. If the base
        /// returns null, the ?? runs again on every read. If it returns a style of another type,
        /// the cast throws InvalidCastException.
        /// </summary>
        internal ItemsEditBaseStyle DefaultThemeStyle => defaultThemeStyle ?? (defaultThemeStyle = (ItemsEditBaseStyle)base.DefaultThemeStyle);

        /// <summary>
        /// Raised only after ItemFormatter.MemberName has been updated, so handlers that format
        /// items already see the new member.
        /// </summary>
        internal event EventHandler ItemFormatterChanged;
        /// <summary>
        /// Assigns the current ItemsSource, null included, to the same wrapper instance. An
        /// override that does not call this base method leaves the wrapper holding the old
        /// collection.
        /// </summary>
        protected virtual void OnItemsSourceChanged() {
            ThreadUtils.RunSafe(() =>
                collectionWrapper.Collection = ItemsSource
            );
        }
        /// <summary>
        /// The member name is set first and the event is raised afterwards, inside the same RunSafe
        /// call. Reversing the order would let handlers format with the old DisplayMember.
        /// </summary>
        protected virtual void OnDisplayMemberChanged() {
            ThreadUtils.RunSafe(() => {
                ItemFormatter.MemberName = DisplayMember;
                ItemFormatterChanged?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Returns true only when DropDownItemPadding was explicitly given a value. The NaN default
        /// makes it return false, even though that default is itself a Thickness.
        /// </summary>
        bool IItemsController.IsDropDownItemPaddingSet() {
            return IsSet(DropDownItemPaddingProperty);
        }

        /// <summary>
        /// Returns the single wrapper filled by OnItemsSourceChanged, not a copy made for the
        /// caller.
        /// </summary>
        internal CollectionWrapper CollectionWrapper { get { return collectionWrapper; } }
        /// <summary>
        /// Returns the same formatter instance whose MemberName tracks DisplayMember.
        /// </summary>
        internal ItemFormatter ItemFormatter { get { return itemFormatter; } }
    }
}
