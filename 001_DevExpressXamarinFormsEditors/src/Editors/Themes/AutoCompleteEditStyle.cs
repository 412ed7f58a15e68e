/*
 * Holds a theme-level wait indicator color for an autocomplete editor and works out the color
 * actually shown. A value set directly on the owning editor takes precedence over the style's own
 * value.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    using Xamarin.Forms;
    using System.Linq.Expressions;

    public class AutoCompleteEditStyle : ItemsEditBaseStyle {

        public static readonly BindableProperty WaitIndicatorColorProperty =
            DevExpress.XamarinForms.Core.Internal.BindableRegistrar<AutoCompleteEditStyle>.Register<Color>(it => it.WaitIndicatorColor)
            .AsProperty();

        public Color WaitIndicatorColor {
            get { return (Color)GetValue(WaitIndicatorColorProperty); }
            set { SetValue(WaitIndicatorColorProperty, value); }
        }



        public Color ActualWaitIndicatorColor {
            get {
                // IsSet is true only when the editor's property was given a value, so its default
                // never hides the style's color.
                if (!OwnerEdit.IsSet(AutoCompleteEdit.WaitIndicatorColorProperty))
                    return WaitIndicatorColor;
                return OwnerEdit.WaitIndicatorColor;
            }
        }

        AutoCompleteEdit ownerEdit;
        /// <summary>
        /// Casts the base owner to AutoCompleteEdit on first access and caches the result, so the
        /// cast runs once.
        /// </summary>
        protected AutoCompleteEdit OwnerEdit => ownerEdit ?? (ownerEdit = (AutoCompleteEdit)base.OwnerEdit);
        
        public AutoCompleteEditStyle(AutoCompleteEdit ownerEdit) : base(ownerEdit) {
        }
    }
}
