/*
 * Builds a DataFormView over a Contact, prints the items it generates, and then drives the inner
 * editors through EditorRenderer. It types into the getter-only Id, types an Age outside the Range
 * bounds before calling Validate, and types a valid Age before Commit, so the printout shows what
 * reached the Contact.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.Editors;
using DevExpress.XamarinForms.Editors.NativeImplementation;
using Xamarin.Forms;

namespace Example {
    class Contact {
        [Required(ErrorMessage = "Name is required")]
        public string Name { get; set; } = "Ann";
        /// <summary>
        /// The Age 12 typed in Run is below the lower bound of 18, and 40 is inside the range.
        /// </summary>
        [Range(18, 99, ErrorMessage = "Age must be 18 to 99")]
        [DataFormDisplayOptions(GroupName = "Details")]
        public int Age { get; set; } = 30;
        /// <summary>
        /// This property has only a getter, so the form has no setter to write typed text back
        /// into.
        /// </summary>
        public string Id => "C1";
    }
    static class DataFormExample {
        public static void Run() {
            var contact = new Contact();
            var form = new DataFormView { DataObject = contact };
            Console.WriteLine("DataFormView: items " + string.Join(", ", form.Items.Select(i => i.FieldName + " (" + i.GetType().Name + ", group " + (i.GroupName ?? "default") + ")")));
            var id = (TextEdit)form.Items.Single(i => i.FieldName == "Id").InnerEditor;
            EditorRenderer.Get(id).Type("X");
            Console.WriteLine("DataFormView: typed X into the read-only Id -> '" + id.Text + "' IsReadOnly=" + id.IsReadOnly);
            var age = (EditBase)form.Items.Single(i => i.FieldName == "Age").InnerEditor;
            EditorRenderer.Get(age).Type("12");
            Console.WriteLine("DataFormView: typed Age 12 -> Validate()=" + form.Validate() + " error '" + age.ErrorText + "'");
            EditorRenderer.Get(age).Type("40");
            form.Commit();
            Console.WriteLine("DataFormView: typed Age 40, Commit -> Name=" + contact.Name + " Age=" + contact.Age + " error=" + age.HasError);
        }
    }
}
