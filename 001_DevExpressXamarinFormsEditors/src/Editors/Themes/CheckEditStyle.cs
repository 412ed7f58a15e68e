/*
 * Holds themeable colors for a check editor's box and label in normal, checked and disabled
 * states. It also resolves the color actually used for each one. Every Actual getter pairs a style
 * property with the editor property of the same name. The editor's value wins only when it was
 * explicitly set on the editor; otherwise the style's value is used. The style is tied to one
 * editor for its whole life through the constructor.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    using System.Linq.Expressions;
    using DevExpress.XamarinForms.Core.Themes;
    using Xamarin.Forms;
    using DevExpress.XamarinForms.Core.Internal;

    public class CheckEditStyle : Element {

        /// <summary>
        /// A single registrar shared by all six properties below, each registered from a lambda
        /// naming its CLR property.
        /// </summary>
        static readonly BindableRegistrar<CheckEditStyle> registrar = BindableRegistrar.New<CheckEditStyle>();
        public static readonly BindableProperty CheckBoxColorProperty = registrar.Create(e => e.CheckBoxColor).AsProperty();
        public static readonly BindableProperty CheckedCheckBoxColorProperty = registrar.Create(e => e.CheckedCheckBoxColor).AsProperty();
        public static readonly BindableProperty DisabledCheckBoxColorProperty = registrar.Create(e => e.DisabledCheckBoxColor).AsProperty();
        public static readonly BindableProperty DisabledCheckedCheckBoxColorProperty = registrar.Create(e => e.DisabledCheckedCheckBoxColor).AsProperty();
        public static readonly BindableProperty LabelColorProperty = registrar.Create(e => e.LabelColor).AsProperty();
        public static readonly BindableProperty DisabledLabelColorProperty = registrar.Create(e => e.DisabledLabelColor).AsProperty();

        /// <summary>
        /// The owner and Parent are assigned before ThemeManager.Initialize is called, so the style
        /// is already attached to its editor's element tree at that point.
        /// </summary>
        public CheckEditStyle(CheckEdit ownerEdit) {
            OwnerEdit = ownerEdit;
            Parent = ownerEdit;
            ThemeManager.Initialize(this);
        }

        public Color CheckBoxColor {
            get { return (Color)GetValue(CheckBoxColorProperty); }
            set { SetValue(CheckBoxColorProperty, value); }
        }
        public Color CheckedCheckBoxColor {
            get { return (Color)GetValue(CheckedCheckBoxColorProperty); }
            set { SetValue(CheckedCheckBoxColorProperty, value); }
        }
        public Color DisabledCheckBoxColor {
            get { return (Color)GetValue(DisabledCheckBoxColorProperty); }
            set { SetValue(DisabledCheckBoxColorProperty, value); }
        }
        public Color DisabledCheckedCheckBoxColor {
            get { return (Color)GetValue(DisabledCheckedCheckBoxColorProperty); }
            set { SetValue(DisabledCheckedCheckBoxColorProperty, value); }
        }
        public Color LabelColor {
            get { return (Color)GetValue(LabelColorProperty); }
            set { SetValue(LabelColorProperty, value); }
        }
        public Color DisabledLabelColor {
            get { return (Color)GetValue(DisabledLabelColorProperty); }
            set { SetValue(DisabledLabelColorProperty, value); }
        }


        /// <summary>
        /// Get-only and assigned once in the constructor; every Actual getter dereferences it.
        /// </summary>
        CheckEdit OwnerEdit { get; }
        /// <summary>
        /// For example, if CheckBoxColor was never set on the editor, IsSet is false and the
        /// style's CheckBoxColor is returned, even though the editor property still has a default
        /// value. Setting the editor's color, even to its default, switches the result to the
        /// editor's value.
        /// </summary>
        public Color ActualCheckBoxColor {
            get { return OwnerEdit.IsSet(CheckEdit.CheckBoxColorProperty) ? OwnerEdit.CheckBoxColor : CheckBoxColor; }
        }
        public Color ActualCheckedCheckBoxColor {
            get { return OwnerEdit.IsSet(CheckEdit.CheckedCheckBoxColorProperty) ? OwnerEdit.CheckedCheckBoxColor : CheckedCheckBoxColor; }
        }
        public Color ActualDisabledCheckBoxColor {
            get { return OwnerEdit.IsSet(CheckEdit.DisabledCheckBoxColorProperty) ? OwnerEdit.DisabledCheckBoxColor : DisabledCheckBoxColor; }
        }
        public Color ActualDisabledCheckedCheckBoxColor {
            get { return OwnerEdit.IsSet(CheckEdit.DisabledCheckedCheckBoxColorProperty) ? OwnerEdit.DisabledCheckedCheckBoxColor : DisabledCheckedCheckBoxColor; }
        }
        public Color ActualLabelColor {
            get { return OwnerEdit.IsSet(CheckEdit.LabelColorProperty) ? OwnerEdit.LabelColor : LabelColor; }
        }
        /// <summary>
        /// Same rule as the getters above: a value set on the editor overrides the style's
        /// DisabledLabelColor.
        /// </summary>
        public Color ActualDisabledLabelColor {
            get { return OwnerEdit.IsSet(CheckEdit.DisabledLabelColorProperty) ? OwnerEdit.DisabledLabelColor : DisabledLabelColor; }
        }
    }
}
