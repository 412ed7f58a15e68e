/*
 * Adds a filter-event call that takes an item and constraint text and returns a bool.
 */
namespace DevExpress.XamarinForms.Editors {
	interface IComboBoxEditController : IItemsController{
		bool SendFilterItemEvent(object item, string constraint);
	}
}
