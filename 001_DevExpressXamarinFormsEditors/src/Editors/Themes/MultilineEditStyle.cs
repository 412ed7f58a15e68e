/*
 * Style for a MultilineEdit that adds only a typed owner reference, cast once and cached.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class MultilineEditStyle : TextEditBaseStyle {
        private MultilineEdit ownerEdit;
        public MultilineEditStyle(MultilineEdit ownerEdit) : base(ownerEdit) {
        }

        protected MultilineEdit OwnerEdit => ownerEdit ?? (ownerEdit = (MultilineEdit)base.OwnerEdit);
    }
}
