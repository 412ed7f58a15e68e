/*
 * Ties an items-editor style to a combo box editor and exposes its owner with the ComboBoxEdit
 * type.
 */
namespace DevExpress.XamarinForms.Editors.Themes {
    using Xamarin.Forms;
    using System.Linq.Expressions;

    public class ComboBoxEditStyle : ItemsEditBaseStyle {
        ComboBoxEdit ownerEdit;
        /// <summary>
        /// Casts once on first access and caches the result.
        /// </summary>
        protected ComboBoxEdit OwnerEdit => ownerEdit ?? (ownerEdit = (ComboBoxEdit)base.OwnerEdit);
        
        public ComboBoxEditStyle(ComboBoxEdit ownerEdit) : base(ownerEdit) {
        }
    }
}
