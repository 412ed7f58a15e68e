/*
 * Style for a TimeEdit adding only a typed owner, cast once and cached.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class TimeEditStyle : EditBaseStyle {
        private TimeEdit ownerEdit;

        public TimeEditStyle(TimeEdit ownerEdit) : base(ownerEdit) {
        }

        protected TimeEdit OwnerEdit => ownerEdit ?? (ownerEdit = (TimeEdit)base.OwnerEdit);
    }
}
