/*
 * Holds the visual settings of a data form view as bindable properties: content and editor
 * padding, group header colors and padding, editor label, help and error colors, spacing, and row
 * separator appearance. Each property is registered once through a shared registrar from a lambda
 * that selects the matching CLR property. Each CLR property only reads and writes its bindable
 * counterpart through GetValue and SetValue, so values set from code, XAML, bindings or a theme
 * all land in the same store. The constructor attaches the style to its owning data form before
 * handing it to the theme manager.
 */
using System.Linq.Expressions;
using DevExpress.XamarinForms.Core.Internal;
using DevExpress.XamarinForms.Core.Themes;
using DevExpress.XamarinForms.DataForm.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm.Themes {
    /// <summary>
    /// Derives from Element, which supplies the Parent property set in the constructor and the
    /// bindable value store behind every property below.
    /// </summary>
    public class DataFormStyle : Element {
        /// <summary>
        /// The registrar must exist before the property fields that use it. C# runs static field
        /// initializers in textual order, so it is declared first; moving it below them would leave
        /// it null during their initialization.
        /// </summary>
        static readonly BindableRegistrar<DataFormStyle> registrar = BindableRegistrar.New<DataFormStyle>();
        /// <summary>
        /// Each Create call takes a lambda that selects the CLR property, and AsProperty turns the
        /// registration into the BindableProperty stored in the field.
        /// </summary>
        public static readonly BindableProperty ContentPaddingProperty = registrar.Create(it => it.ContentPadding).AsProperty();
        public static readonly BindableProperty GroupHeaderBackgroundColorProperty = registrar.Create(it => it.GroupHeaderBackgroundColor).AsProperty();
        public static readonly BindableProperty GroupHeaderTextColorProperty = registrar.Create(it => it.GroupHeaderTextColor).AsProperty();
        public static readonly BindableProperty GroupHeaderPaddingProperty = registrar.Create(it => it.GroupHeaderPadding).AsProperty();
        public static readonly BindableProperty EditorErrorColorProperty = registrar.Create(it => it.EditorErrorColor).AsProperty();
        public static readonly BindableProperty EditorHelpTextColorProperty = registrar.Create(it => it.EditorHelpTextColor).AsProperty();
        public static readonly BindableProperty EditorLabelColorProperty = registrar.Create(it => it.EditorLabelColor).AsProperty();
        public static readonly BindableProperty EditorLabelIndentProperty = registrar.Create(it => it.EditorLabelIndent).AsProperty();
        public static readonly BindableProperty EditorPaddingProperty = registrar.Create(it => it.EditorPadding).AsProperty();
        public static readonly BindableProperty EditorHorizontalSpacingProperty = registrar.Create(it => it.EditorHorizontalSpacing).AsProperty();
        public static readonly BindableProperty ReserveBottomTextLineProperty = registrar.Create(it => it.ReserveBottomTextLine).AsProperty();
        public static readonly BindableProperty RowSeparatorColorProperty = registrar.Create(it => it.RowSeparatorColor).AsProperty();
        public static readonly BindableProperty RowSeparatorThicknessProperty = registrar.Create(it => it.RowSeparatorThickness).AsProperty();
        public static readonly BindableProperty IsLastRowSeparatorVisibleProperty = registrar.Create(it => it.IsLastRowSeparatorVisible).AsProperty();

        /// <summary>
        /// Parent is assigned before ThemeManager.Initialize runs, so the style already has its
        /// owning data form when the theme manager receives it.
        /// </summary>
        public DataFormStyle(DataFormView ownerDataForm) {
            this.Parent = ownerDataForm;
            ThemeManager.Initialize(this);
        }
        /// <summary>
        /// These wrappers hold no state of their own. Each getter casts the stored object back to
        /// the declared type, for example Thickness for padding and double for indents and
        /// thickness.
        /// </summary>
        public Thickness ContentPadding { get { return (Thickness)GetValue(ContentPaddingProperty); } set { SetValue(ContentPaddingProperty, value); } }
        public Color GroupHeaderBackgroundColor { get { return (Color)GetValue(GroupHeaderBackgroundColorProperty); } set { SetValue(GroupHeaderBackgroundColorProperty, value); } }
        public Color GroupHeaderTextColor { get { return (Color)GetValue(GroupHeaderTextColorProperty); } set { SetValue(GroupHeaderTextColorProperty, value); } }
        public Thickness GroupHeaderPadding { get { return (Thickness)GetValue(GroupHeaderPaddingProperty); } set { SetValue(GroupHeaderPaddingProperty, value); } }
        public Color EditorErrorColor { get { return (Color)GetValue(EditorErrorColorProperty); } set { SetValue(EditorErrorColorProperty, value); } }
        public Color EditorHelpTextColor { get { return (Color)GetValue(EditorHelpTextColorProperty); } set { SetValue(EditorHelpTextColorProperty, value); } }
        public Color EditorLabelColor { get { return (Color)GetValue(EditorLabelColorProperty); } set { SetValue(EditorLabelColorProperty, value); } }
        public double EditorLabelIndent { get { return (double)GetValue(EditorLabelIndentProperty); } set { SetValue(EditorLabelIndentProperty, value); } }
        public Thickness EditorPadding { get { return (Thickness)GetValue(EditorPaddingProperty); } set { SetValue(EditorPaddingProperty, value); } }
        public double EditorHorizontalSpacing { get { return (double)GetValue(EditorHorizontalSpacingProperty); } set { SetValue(EditorHorizontalSpacingProperty, value); } }
        public bool ReserveBottomTextLine { get { return (bool)GetValue(ReserveBottomTextLineProperty); } set { SetValue(ReserveBottomTextLineProperty, value); } }
        public Color RowSeparatorColor { get { return (Color)GetValue(RowSeparatorColorProperty); } set { SetValue(RowSeparatorColorProperty, value); } }
        public double RowSeparatorThickness { get { return (double)GetValue(RowSeparatorThicknessProperty); } set { SetValue(RowSeparatorThicknessProperty, value); } }
        public bool IsLastRowSeparatorVisible { get { return (bool)GetValue(IsLastRowSeparatorVisibleProperty); } set { SetValue(IsLastRowSeparatorVisibleProperty, value); } }
    }
}
