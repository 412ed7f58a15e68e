/*
 * Delegate types for data form handlers of property generation, whole-form validation and
 * single-property validation; each takes the sender and its matching event-args object.
 */
using DevExpress.XamarinForms.DataForm.Validation;
using DevExpress.XamarinForms.DataForm.Metadata;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm {
	public delegate void DataFormPropertyGenerationEventHandler(object sender, DataFormPropertyGenerationEventArgs e);
	public delegate void DataFormValidationEventHandler(object sender, DataFormValidationEventArgs e);
	public delegate void DataFormPropertyValidationEventHandler(object sender, DataFormPropertyValidationEventArgs e);
}
