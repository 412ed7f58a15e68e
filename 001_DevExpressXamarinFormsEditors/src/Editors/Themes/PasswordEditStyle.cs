/*
 * Style for a PasswordEdit adding only a typed owner, cast from the base owner once and cached.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    public class PasswordEditStyle : TextEditBaseStyle {
        private PasswordEdit ownerEdit;
        public PasswordEditStyle(PasswordEdit ownerEdit) : base(ownerEdit) { }

        protected PasswordEdit OwnerEdit => ownerEdit ?? (ownerEdit = (PasswordEdit)base.OwnerEdit);
    }
}
