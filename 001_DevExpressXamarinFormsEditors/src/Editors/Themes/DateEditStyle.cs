/*
 * Ties a base editor style to a date editor and exposes its owner typed as DateEdit.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    using Xamarin.Forms;

    public class DateEditStyle : EditBaseStyle {
        DateEdit ownerEdit;
        protected DateEdit OwnerEdit => ownerEdit ?? (ownerEdit = (DateEdit)base.OwnerEdit);

        public DateEditStyle(DateEdit ownerEdit) : base(ownerEdit) {
        }
    }
}
