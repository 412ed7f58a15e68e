/*
 * Supplies an editor's themed appearance settings and resolves the value each one actually uses.
 * Every setting is a bindable property on this style, and the matching Actual property returns the
 * owning editor's own value when the editor has set it (BindableObject.IsSet), and the style's
 * value otherwise. Background color and disabled border thickness add one more step: when the
 * editor has not set them, the style picks its Outlined or Filled variant by the editor's BoxMode.
 * The protected constructor binds the style to exactly one editor, which every Actual getter
 * reads, so a style instance cannot be shared between editors.
 */
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors.Themes {
	public abstract class EditBaseStyle : Element {
		/// <summary>
		/// One registrar creates every property field below from a lambda that selects its wrapper
		/// property. Adding a setting means adding a field here, a wrapper property, and an Actual
		/// resolver if the editor can override it.
		/// </summary>
		static readonly BindableRegistrar<EditBaseStyle> registrar = BindableRegistrar.New<EditBaseStyle>();
		/// <summary>
		/// The Filled and Outlined background colors are read only by ActualBackgroundColor, which
		/// chooses between them by the editor's BoxMode.
		/// </summary>
		public static readonly BindableProperty FilledBackgroundColorProperty = registrar.Create(it => it.FilledBackgroundColor).AsProperty();
		public static readonly BindableProperty OutlinedBackgroundColorProperty = registrar.Create(it => it.OutlinedBackgroundColor).AsProperty();
		/// <summary>
		/// The disabled background variants are read only by ActualDisabledBackgroundColor, with
		/// the same BoxMode choice.
		/// </summary>
		public static readonly BindableProperty FilledDisabledBackgroundColorProperty = registrar.Create(it => it.FilledDisabledBackgroundColor).AsProperty();
		public static readonly BindableProperty OutlinedDisabledBackgroundColorProperty = registrar.Create(it => it.OutlinedDisabledBackgroundColor).AsProperty();
		public static readonly BindableProperty TextColorProperty = registrar.Create(it => it.TextColor).AsProperty();
		public static readonly BindableProperty DisabledTextColorProperty = registrar.Create(it => it.DisabledTextColor).AsProperty();
		public static readonly BindableProperty LabelColorProperty = registrar.Create(it => it.LabelColor).AsProperty();
		public static readonly BindableProperty FocusedLabelColorProperty = registrar.Create(it => it.FocusedLabelColor).AsProperty();
		public static readonly BindableProperty DisabledLabelColorProperty = registrar.Create(it => it.DisabledLabelColor).AsProperty();
		public static readonly BindableProperty IconColorProperty = registrar.Create(it => it.IconColor).AsProperty();
		public static readonly BindableProperty DisabledIconColorProperty = registrar.Create(it => it.DisabledIconColor).AsProperty();
		public static readonly BindableProperty PlaceholderColorProperty = registrar.Create(it => it.PlaceholderColor).AsProperty();
		public static readonly BindableProperty HelpTextColorProperty = registrar.Create(it => it.HelpTextColor).AsProperty();
		public static readonly BindableProperty DisabledHelpTextColorProperty = registrar.Create(it => it.DisabledHelpTextColor).AsProperty();
		public static readonly BindableProperty ErrorColorProperty = registrar.Create(it => it.ErrorColor).AsProperty();
		public static readonly BindableProperty BorderColorProperty = registrar.Create(it => it.BorderColor).AsProperty();
		public static readonly BindableProperty FocusedBorderColorProperty = registrar.Create(it => it.FocusedBorderColor).AsProperty();
		public static readonly BindableProperty DisabledBorderColorProperty = registrar.Create(it => it.DisabledBorderColor).AsProperty();
		public static readonly BindableProperty BoxPaddingProperty = registrar.Create(it => it.BoxPadding).AsProperty();
		public static readonly BindableProperty BoxMinHeightProperty = registrar.Create(it => it.BoxMinHeight).AsProperty();
		public static readonly BindableProperty BorderThicknessProperty = registrar.Create(it => it.BorderThickness).AsProperty();
		public static readonly BindableProperty FocusedBorderThicknessProperty = registrar.Create(it => it.FocusedBorderThickness).AsProperty();
		/// <summary>
		/// The style keeps separate disabled border thicknesses per box mode, while the editor has
		/// a single DisabledBorderThickness. ActualDisabledBorderThickness joins the two.
		/// </summary>
		public static readonly BindableProperty FilledDisabledBorderThicknessProperty = registrar.Create(it => it.FilledDisabledBorderThickness).AsProperty();
		public static readonly BindableProperty OutlinedDisabledBorderThicknessProperty = registrar.Create(it => it.OutlinedDisabledBorderThickness).AsProperty();
		public static readonly BindableProperty CornerRadiusProperty = registrar.Create(it => it.CornerRadius).AsProperty();
		public static readonly BindableProperty IconIndentProperty = registrar.Create(it => it.IconIndent).AsProperty();
		public static readonly BindableProperty IconSpacingProperty = registrar.Create(it => it.IconSpacing).AsProperty();
		public static readonly BindableProperty BottomTextTopIndentProperty = registrar.Create(it => it.BottomTextTopIndent).AsProperty();
		public static readonly BindableProperty TextFontSizeProperty = registrar.Create(it => it.TextFontSize).AsProperty();
		public static readonly BindableProperty LabelFontSizeProperty = registrar.Create(it => it.LabelFontSize).AsProperty();
		public static readonly BindableProperty BottomTextFontSizeProperty = registrar.Create(it => it.BottomTextFontSize).AsProperty();
		public static readonly BindableProperty ClearIconVisibilityProperty = registrar.Create(it => it.ClearIconVisibility).AsProperty();
		/// <summary>
		/// These layout options share their names with View's own. The Actual resolvers check
		/// View.VerticalOptionsProperty and View.HorizontalOptionsProperty rather than an
		/// editor-specific property.
		/// </summary>
		public static readonly BindableProperty VerticalOptionsProperty = registrar.Create(it => it.VerticalOptions).AsProperty();
		public static readonly BindableProperty HorizontalOptionsProperty = registrar.Create(it => it.HorizontalOptions).AsProperty();
		public static readonly BindableProperty TextHorizontalAlignmentProperty = registrar.Create(it => it.TextHorizontalAlignment).AsProperty();

		/// <summary>
		/// OwnerEdit and Parent are assigned before ThemeManager.Initialize runs, so the style is
		/// already attached to its editor when theme initialization happens.
		/// </summary>
		protected EditBaseStyle(EditBase ownerEdit) {
			OwnerEdit = ownerEdit;
			Parent = ownerEdit;
			ThemeManager.Initialize(this);
		}

		/// <summary>
		/// The wrappers from here down store their values in the bindable property store, and the
		/// cast in each getter must match the property's declared type.
		/// </summary>
		public Color FilledBackgroundColor {
			get { return (Color)GetValue(FilledBackgroundColorProperty); }
			set { SetValue(FilledBackgroundColorProperty, value); }
		}

		public Color OutlinedBackgroundColor {
			get { return (Color)GetValue(OutlinedBackgroundColorProperty); }
			set { SetValue(OutlinedBackgroundColorProperty, value); }
		}

		public Color FilledDisabledBackgroundColor {
			get { return (Color)GetValue(FilledDisabledBackgroundColorProperty); }
			set { SetValue(FilledDisabledBackgroundColorProperty, value); }
		}

		public Color OutlinedDisabledBackgroundColor {
			get { return (Color)GetValue(OutlinedDisabledBackgroundColorProperty); }
			set { SetValue(OutlinedDisabledBackgroundColorProperty, value); }
		}

		public Color TextColor {
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public Color DisabledTextColor {
			get { return (Color)GetValue(DisabledTextColorProperty); }
			set { SetValue(DisabledTextColorProperty, value); }
		}

		public Color LabelColor {
			get { return (Color)GetValue(LabelColorProperty); }
			set { SetValue(LabelColorProperty, value); }
		}

		public Color FocusedLabelColor {
			get { return (Color)GetValue(FocusedLabelColorProperty); }
			set { SetValue(FocusedLabelColorProperty, value); }
		}

		public Color DisabledLabelColor {
			get { return (Color)GetValue(DisabledLabelColorProperty); }
			set { SetValue(DisabledLabelColorProperty, value); }
		}

		public Color IconColor {
			get { return (Color)GetValue(IconColorProperty); }
			set { SetValue(IconColorProperty, value); }
		}

		public Color DisabledIconColor {
			get { return (Color)GetValue(DisabledIconColorProperty); }
			set { SetValue(DisabledIconColorProperty, value); }
		}

		public Color PlaceholderColor {
			get { return (Color)GetValue(PlaceholderColorProperty); }
			set { SetValue(PlaceholderColorProperty, value); }
		}

		public Color HelpTextColor {
			get { return (Color)GetValue(HelpTextColorProperty); }
			set { SetValue(HelpTextColorProperty, value); }
		}

		public Color DisabledHelpTextColor {
			get { return (Color)GetValue(DisabledHelpTextColorProperty); }
			set { SetValue(DisabledHelpTextColorProperty, value); }
		}
		
		public Color ErrorColor {
			get { return (Color)GetValue(ErrorColorProperty); }
			set { SetValue(ErrorColorProperty, value); }
		}

		public Color BorderColor {
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		public Color FocusedBorderColor {
			get { return (Color)GetValue(FocusedBorderColorProperty); }
			set { SetValue(FocusedBorderColorProperty, value); }
		}

		public Color DisabledBorderColor {
			get { return (Color)GetValue(DisabledBorderColorProperty); }
			set { SetValue(DisabledBorderColorProperty, value); }
		}

		/// <summary>
		/// BoxPadding uses Thickness, so a theme can give each side of the editor box its own
		/// inset.
		/// </summary>
		public Thickness BoxPadding {
			get { return (Thickness)GetValue(BoxPaddingProperty); }
			set { SetValue(BoxPaddingProperty, value); }
		}

		/// <summary>
		/// Sizes and thicknesses below are plain doubles with no range check here. Negative values
		/// pass through to whatever consumes the Actual values.
		/// </summary>
		public double BoxMinHeight {
			get { return (double)GetValue(BoxMinHeightProperty); }
			set { SetValue(BoxMinHeightProperty, value); }
		}

		public double BorderThickness {
			get { return (double)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}

		public double FocusedBorderThickness {
			get { return (double)GetValue(FocusedBorderThicknessProperty); }
			set { SetValue(FocusedBorderThicknessProperty, value); }
		}

		public double FilledDisabledBorderThickness {
			get { return (double)GetValue(FilledDisabledBorderThicknessProperty); }
			set { SetValue(FilledDisabledBorderThicknessProperty, value); }
		}

		public double OutlinedDisabledBorderThickness {
			get { return (double)GetValue(OutlinedDisabledBorderThicknessProperty); }
			set { SetValue(OutlinedDisabledBorderThicknessProperty, value); }
		}

		public CornerRadius CornerRadius {
			get { return (CornerRadius)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}

		public double IconIndent {
			get { return (double)GetValue(IconIndentProperty); }
			set { SetValue(IconIndentProperty, value); }
		}

		public double IconSpacing {
			get { return (double)GetValue(IconSpacingProperty); }
			set { SetValue(IconSpacingProperty, value); }
		}

		public double BottomTextTopIndent {
			get { return (double)GetValue(BottomTextTopIndentProperty); }
			set { SetValue(BottomTextTopIndentProperty, value); }
		}

		/// <summary>
		/// FontSizeConverter lets XAML set this as a named font size as well as a number. Only the
		/// string conversion is affected; code assigns a double directly.
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double TextFontSize {
			get { return (double)GetValue(TextFontSizeProperty); }
			set { SetValue(TextFontSizeProperty, value); }
		}

		[TypeConverter(typeof(FontSizeConverter))]
		public double LabelFontSize {
			get { return (double)GetValue(LabelFontSizeProperty); }
			set { SetValue(LabelFontSizeProperty, value); }
		}

		[TypeConverter(typeof(FontSizeConverter))]
		public double BottomTextFontSize {
			get { return (double)GetValue(BottomTextFontSizeProperty); }
			set { SetValue(BottomTextFontSizeProperty, value); }
		}

		/// <summary>
		/// Read through ActualClearIconVisibility, where the editor's own ClearIconVisibility takes
		/// precedence if it has been set.
		/// </summary>
		public IconVisibility ClearIconVisibility {
			get { return (IconVisibility)GetValue(ClearIconVisibilityProperty); }
			set { SetValue(ClearIconVisibilityProperty, value); }
		}

		public LayoutOptions VerticalOptions {
			get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
			set { SetValue(VerticalOptionsProperty, value); }
		}

		public LayoutOptions HorizontalOptions {
			get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
			set { SetValue(HorizontalOptionsProperty, value); }
		}

		public TextAlignment TextHorizontalAlignment {
			get { return (TextAlignment)GetValue(TextHorizontalAlignmentProperty); }
			set { SetValue(TextHorizontalAlignmentProperty, value); }
		}

		/// <summary>
		/// Assigned once in the constructor and never changed. Every Actual getter dereferences it,
		/// so a null owner fails on the first Actual read, not at construction.
		/// </summary>
		protected EditBase OwnerEdit { get; }

		/// <summary>
		/// Resolves in three steps: an explicitly set editor BackgroundColor wins; otherwise the
		/// box-mode variant is used; otherwise Color.Default. Example: an Outlined editor with no
		/// BackgroundColor set gets OutlinedBackgroundColor, and once BackgroundColor is set to
		/// red, it gets red in any mode.
		/// </summary>
		public Color ActualBackgroundColor {
			get {
				if (OwnerEdit.IsSet(View.BackgroundColorProperty))
					return OwnerEdit.BackgroundColor;
				switch (OwnerEdit.BoxMode) {
					case BoxMode.Outlined: return OutlinedBackgroundColor;
					case BoxMode.Filled: return FilledBackgroundColor;
				}
				// Reached for any BoxMode other than Outlined or Filled. Color.Default leaves the
				// color to the platform instead of a themed value.
				return Color.Default;
			}
		}
		/// <summary>
		/// The override check uses EditBase.DisabledBackgroundColorProperty, because the disabled
		/// color is an editor property rather than a View property.
		/// </summary>
		public Color ActualDisabledBackgroundColor {
			get {
				if (OwnerEdit.IsSet(EditBase.DisabledBackgroundColorProperty))
					return OwnerEdit.DisabledBackgroundColor;
				switch (OwnerEdit.BoxMode) {
					case BoxMode.Outlined: return OutlinedDisabledBackgroundColor;
					case BoxMode.Filled: return FilledDisabledBackgroundColor;
				}
				return Color.Default;
			}
		}

		/// <summary>
		/// Each resolver from here follows one rule: the editor's value applies only when IsSet
		/// reports it as set, and otherwise the theme value applies. Example: the theme's TextColor
		/// is black and the editor's is unset, giving black; after the editor sets TextColor to
		/// blue, the result is blue.
		/// </summary>
		public Color ActualTextColor {
			get { return OwnerEdit.IsSet(EditBase.TextColorProperty) ? OwnerEdit.TextColor : TextColor; }
		}
		public Color ActualDisabledTextColor {
			get { return OwnerEdit.IsSet(EditBase.DisabledTextColorProperty) ? OwnerEdit.DisabledTextColor : DisabledTextColor; }
		}
		public Color ActualLabelColor {
			get { return OwnerEdit.IsSet(EditBase.LabelColorProperty) ? OwnerEdit.LabelColor : LabelColor; }
		}
		/// <summary>
		/// The focused and disabled variants are resolved independently. Overriding LabelColor on
		/// the editor does not change FocusedLabelColor or DisabledLabelColor, which still come
		/// from the theme unless also set.
		/// </summary>
		public Color ActualFocusedLabelColor {
			get { return OwnerEdit.IsSet(EditBase.FocusedLabelColorProperty) ? OwnerEdit.FocusedLabelColor : FocusedLabelColor; }
		}
		public Color ActualDisabledLabelColor {
			get { return OwnerEdit.IsSet(EditBase.DisabledLabelColorProperty) ? OwnerEdit.DisabledLabelColor : DisabledLabelColor; }
		}
		public Color ActualIconColor {
			get { return OwnerEdit.IsSet(EditBase.IconColorProperty) ? OwnerEdit.IconColor : IconColor; }
		}
		public Color ActualDisabledIconColor {
			get { return OwnerEdit.IsSet(EditBase.DisabledIconColorProperty) ? OwnerEdit.DisabledIconColor : DisabledIconColor; }
		}
		public Color ActualPlaceholderColor {
			get { return OwnerEdit.IsSet(EditBase.PlaceholderColorProperty) ? OwnerEdit.PlaceholderColor : PlaceholderColor; }
		}
		public Color ActualHelpTextColor {
			get { return OwnerEdit.IsSet(EditBase.HelpTextColorProperty) ? OwnerEdit.HelpTextColor : HelpTextColor; }
		}
		public Color ActualDisabledHelpTextColor {
			get { return OwnerEdit.IsSet(EditBase.DisabledHelpTextColorProperty) ? OwnerEdit.DisabledHelpTextColor : DisabledHelpTextColor; }
		}
		/// <summary>
		/// ErrorColor is resolved the same way, so a per-editor error color overrides the theme for
		/// that editor only.
		/// </summary>
		public Color ActualErrorColor {
			get { return OwnerEdit.IsSet(EditBase.ErrorColorProperty) ? OwnerEdit.ErrorColor : ErrorColor; }
		}
		public Color ActualBorderColor {
			get { return OwnerEdit.IsSet(EditBase.BorderColorProperty) ? OwnerEdit.BorderColor : BorderColor; }
		}
		public Color ActualFocusedBorderColor {
			get { return OwnerEdit.IsSet(EditBase.FocusedBorderColorProperty) ? OwnerEdit.FocusedBorderColor : FocusedBorderColor; }
		}
		public Color ActualDisabledBorderColor {
			get { return OwnerEdit.IsSet(EditBase.DisabledBorderColorProperty) ? OwnerEdit.DisabledBorderColor : DisabledBorderColor; }
		}
		/// <summary>
		/// The editor's BoxPadding replaces the theme Thickness as a whole; sides are not merged
		/// one by one.
		/// </summary>
		public Thickness ActualBoxPadding {
			get { return OwnerEdit.IsSet(EditBase.BoxPaddingProperty) ? OwnerEdit.BoxPadding : BoxPadding; }
		}
		/// <summary>
		/// A set editor value takes precedence even when it is smaller than the theme's minimum
		/// height; there is no max or min between the two.
		/// </summary>
		public double ActualBoxMinHeight {
			get { return OwnerEdit.IsSet(EditBase.BoxMinHeightProperty) ? OwnerEdit.BoxMinHeight : BoxMinHeight; }
		}
		/// <summary>
		/// Normal and focused thickness ignore BoxMode; only the disabled thickness has per-mode
		/// theme values.
		/// </summary>
		public double ActualBorderThickness {
			get { return OwnerEdit.IsSet(EditBase.BorderThicknessProperty) ? OwnerEdit.BorderThickness : BorderThickness; }
		}
		public double ActualFocusedBorderThickness {
			get { return OwnerEdit.IsSet(EditBase.FocusedBorderThicknessProperty) ? OwnerEdit.FocusedBorderThickness : FocusedBorderThickness; }
		}
		/// <summary>
		/// The editor's single DisabledBorderThickness wins when set. Otherwise the style's
		/// Outlined or Filled value is chosen by BoxMode, and any other mode yields 0.
		/// </summary>
		public double ActualDisabledBorderThickness {
			get {
				if(OwnerEdit.IsSet(EditBase.DisabledBorderThicknessProperty))
					return OwnerEdit.DisabledBorderThickness;
				switch(OwnerEdit.BoxMode) {
					case BoxMode.Outlined: return OutlinedDisabledBorderThickness;
					case BoxMode.Filled: return FilledDisabledBorderThickness;
				}
				// 0 is the fallback for box modes without a themed disabled thickness, matching
				// Color.Default for the background resolvers.
				return 0;
			}
		}
		/// <summary>
		/// CornerRadius replaces all four corners at once when the editor sets it.
		/// </summary>
		public CornerRadius ActualCornerRadius {
			get { return OwnerEdit.IsSet(EditBase.CornerRadiusProperty) ? OwnerEdit.CornerRadius : CornerRadius; }
		}
		public double ActualIconIndent {
			get { return OwnerEdit.IsSet(EditBase.IconIndentProperty) ? OwnerEdit.IconIndent : IconIndent; }
		}
		public double ActualIconSpacing {
			get { return OwnerEdit.IsSet(EditBase.IconSpacingProperty) ? OwnerEdit.IconSpacing : IconSpacing; }
		}
		public double ActualBottomTextTopIndent {
			get { return OwnerEdit.IsSet(EditBase.BottomTextTopIndentProperty) ? OwnerEdit.BottomTextTopIndent : BottomTextTopIndent; }
		}
		/// <summary>
		/// Font sizes resolve from the stored doubles. Named sizes set through the converter on
		/// either side have already become numbers by this point.
		/// </summary>
		public double ActualTextFontSize {
			get { return OwnerEdit.IsSet(EditBase.TextFontSizeProperty) ? OwnerEdit.TextFontSize : TextFontSize; }
		}
		public double ActualLabelFontSize {
			get { return OwnerEdit.IsSet(EditBase.LabelFontSizeProperty) ? OwnerEdit.LabelFontSize : LabelFontSize; }
		}
		public double ActualBottomTextFontSize {
			get { return OwnerEdit.IsSet(EditBase.BottomTextFontSizeProperty) ? OwnerEdit.BottomTextFontSize : BottomTextFontSize; }
		}
		public IconVisibility ActualClearIconVisibility {
			get { return OwnerEdit.IsSet(EditBase.ClearIconVisibilityProperty) ? OwnerEdit.ClearIconVisibility : ClearIconVisibility; }
		}
		/// <summary>
		/// Layout options are checked against View's own properties, since the editor inherits them
		/// from View and the style only supplies a themed default.
		/// </summary>
		public LayoutOptions ActualVerticalOptions {
			get { return OwnerEdit.IsSet(View.VerticalOptionsProperty) ? OwnerEdit.VerticalOptions : VerticalOptions; }
		}
		public LayoutOptions ActualHorizontalOptions {
			get { return OwnerEdit.IsSet(View.HorizontalOptionsProperty) ? OwnerEdit.HorizontalOptions : HorizontalOptions; }
		}
		/// <summary>
		/// The editor's alignment is nullable. If it has been set, GetValueOrDefault is used, so an
		/// explicitly set null yields default(TextAlignment), which is Start, not the style's
		/// TextHorizontalAlignment.
		/// </summary>
		public TextAlignment ActualTextHorizontalAlignment {
			get { return OwnerEdit.IsSet(EditBase.TextHorizontalAlignmentProperty) ? OwnerEdit.TextHorizontalAlignment.GetValueOrDefault() : TextHorizontalAlignment; }
		}
	}
}
