/*
 * Describes one group of a data form as a Xamarin.Forms Element whose settings are bindable
 * properties: the sort order, header text, font, colors and padding, an optional custom header
 * view, collapse state, content padding, editor spacing and row separator styling. Each CLR
 * property is a thin wrapper that reads or writes its BindableProperty through GetValue and
 * SetValue, so values can be bound and changes raise PropertyChanged. GroupName is the exception:
 * it is a plain property with no change notification, yet it is the key that
 * DataFormGroupsCollection uses to tell groups apart.
 */
using System.Linq;
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
    /// <summary>
    /// Content placed inside a DataFormGroup element in XAML is assigned to CustomHeader.
    /// </summary>
    [ContentProperty(nameof(DataFormGroup.CustomHeader))]
    public class DataFormGroup : Element {
        /// <summary>
        /// Name used by DefaultGroup; because DataFormGroupsCollection keeps one group per name on
        /// insert, adding another group with this same name replaces the default one.
        /// </summary>
        internal const string DefaultGroupName = "<default>";
        /// <summary>
        /// Order of any group that never sets Order; it serves as the bindable default and is also
        /// assigned by the named constructor.
        /// </summary>
        internal const int DefaultOrder = 100;

        public static readonly BindableProperty OrderProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, int>(o => o.Order, defaultValue: DefaultOrder);
        /// <summary>
        /// ContentPadding and HeaderPadding both start from DataFormView.DefaultPadding.
        /// </summary>
        public static readonly BindableProperty ContentPaddingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Thickness>(o => o.ContentPadding, defaultValue: DataFormView.DefaultPadding);
        public static readonly BindableProperty CustomHeaderProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, View>(o => o.CustomHeader);
        /// <summary>
        /// EditorHorizontalSpacing, HeaderFontSize and RowSeparatorThickness default to NaN rather
        /// than a number, so an unset value can be told apart from every real size, including 0.
        /// </summary>
        public static readonly BindableProperty EditorHorizontalSpacingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, double>(o => o.EditorHorizontalSpacing, double.NaN);
        /// <summary>
        /// AllowCollapse, IsHeaderVisible, IsLastRowSeparatorVisible and HeaderFontAttributes are
        /// nullable, so each can hold an unset state besides its real values.
        /// </summary>
        public static readonly BindableProperty AllowCollapseProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, bool?>(o => o.AllowCollapse);
        public static readonly BindableProperty IsCollapsedProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, bool>(o => o.IsCollapsed);
        public static readonly BindableProperty IsHeaderVisibleProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, bool?>(o => o.IsHeaderVisible);
        public static readonly BindableProperty HeaderTextProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, string>(o => o.HeaderText);
        public static readonly BindableProperty HeaderBackgroundColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Color>(o => o.HeaderBackgroundColor);
        public static readonly BindableProperty HeaderFontAttributesProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, FontAttributes?>(o => o.HeaderFontAttributes);
        public static readonly BindableProperty HeaderTextColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Color>(o => o.HeaderTextColor);
        public static readonly BindableProperty HeaderFontFamilyProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, string>(o => o.HeaderFontFamily);
        public static readonly BindableProperty HeaderFontSizeProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, double>(o => o.HeaderFontSize, double.NaN);
        public static readonly BindableProperty HeaderPaddingProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Thickness>(o => o.HeaderPadding, defaultValue: DataFormView.DefaultPadding);
        /// <summary>
        /// Color.Default is the Xamarin.Forms marker for a color that has not been chosen
        /// explicitly.
        /// </summary>
        public static readonly BindableProperty RowSeparatorColorProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Color>(o => o.RowSeparatorColor, defaultValue: Color.Default);
        public static readonly BindableProperty RowSeparatorThicknessProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, double>(o => o.RowSeparatorThickness, double.NaN);
        public static readonly BindableProperty IsLastRowSeparatorVisibleProperty = BindingUtils.Instance.CreateBindableProperty<DataFormGroup, bool?>(o => o.IsLastRowSeparatorVisible);
        
        /// <summary>
        /// Internal, unlike the other properties, so the content background can be set only from
        /// within this library.
        /// </summary>
        internal static readonly BindableProperty ContentBackgroundColorProperty =
            BindingUtils.Instance.CreateBindableProperty<DataFormGroup, Color>(it => it.ContentBackgroundColor);

        /// <summary>
        /// The collection compares names only when a group is inserted, so renaming a group that is
        /// already held neither replaces nor merges anything.
        /// </summary>
        public string GroupName { get; set; }

		public string HeaderText {
			get { return (string)GetValue(HeaderTextProperty); }
			set { SetValue(HeaderTextProperty, value); }
		}

		public int Order {
			get { return (int)GetValue(OrderProperty); }
			set { SetValue(OrderProperty, value); }
		}

		public bool? AllowCollapse {
			get { return (bool?)GetValue(AllowCollapseProperty); }
			set { SetValue(AllowCollapseProperty, value); }
		}

		public bool IsCollapsed {
			get { return (bool)GetValue(IsCollapsedProperty); }
			set { SetValue(IsCollapsedProperty, value); }
		}

		public Thickness ContentPadding {
			get { return (Thickness)GetValue(ContentPaddingProperty); }
			set { SetValue(ContentPaddingProperty, value); }
		}

		public bool? IsHeaderVisible {
			get { return (bool?)GetValue(IsHeaderVisibleProperty); }
			set { SetValue(IsHeaderVisibleProperty, value); }
		}

		public Color HeaderBackgroundColor {
			get { return (Color)GetValue(HeaderBackgroundColorProperty); }
			set { SetValue(HeaderBackgroundColorProperty, value); }
		}

        public FontAttributes? HeaderFontAttributes {
            get { return (FontAttributes?)GetValue(HeaderFontAttributesProperty); }
            set { SetValue(HeaderFontAttributesProperty, value); }
        }

		public Color HeaderTextColor {
			get { return (Color)GetValue(HeaderTextColorProperty); }
			set { SetValue(HeaderTextColorProperty, value); }
		}

		public string HeaderFontFamily {
			get { return (string)GetValue(HeaderFontFamilyProperty); }
			set { SetValue(HeaderFontFamilyProperty, value); }
		}

		public double HeaderFontSize {
			get { return (double)GetValue(HeaderFontSizeProperty); }
			set { SetValue(HeaderFontSizeProperty, value); }
		}

		public Thickness HeaderPadding {
			get { return (Thickness)GetValue(HeaderPaddingProperty); }
			set { SetValue(HeaderPaddingProperty, value); }
		}

		public View CustomHeader {
			get { return (View)GetValue(CustomHeaderProperty); }
			set { SetValue(CustomHeaderProperty, value); }
		}

        public double EditorHorizontalSpacing {
            get { return (double)GetValue(EditorHorizontalSpacingProperty); }
            set { SetValue(EditorHorizontalSpacingProperty, value); }
        }

        public Color RowSeparatorColor {
            get { return (Color)GetValue(RowSeparatorColorProperty); }
            set { SetValue(RowSeparatorColorProperty, value); }
        }

        public double RowSeparatorThickness {
            get { return (double)GetValue(RowSeparatorThicknessProperty); }
            set { SetValue(RowSeparatorThicknessProperty, value); }
        }

        public bool? IsLastRowSeparatorVisible {
            get { return (bool?)GetValue(IsLastRowSeparatorVisibleProperty); }
            set { SetValue(IsLastRowSeparatorVisibleProperty, value); }
        }

        internal Color ContentBackgroundColor
        {
            get => (Color)GetValue(ContentBackgroundColorProperty);
            set => SetValue(ContentBackgroundColorProperty, value);
        }

        /// <summary>
        /// Leaves GroupName null; DataFormGroupsCollection treats two null names as equal, so
        /// inserting a second unnamed group removes the first.
        /// </summary>
        public DataFormGroup() {}

        public DataFormGroup(string name) {
            GroupName = name;
            // Sets the same value the property already defaults to, but stores it as a value set
            // on this object.
            Order = DefaultOrder;
        }

        /// <summary>
        /// Builds a new instance on each call, with its header hidden and Order -2, which is below
        /// the default of 100 and below any nonnegative order.
        /// </summary>
        internal static DataFormGroup DefaultGroup() {
            return new DataFormGroup(DefaultGroupName) {
                IsHeaderVisible = false,
                Order = -2
            };
        }
    }
}
