/*
 * Base for item-list editor controllers, adding a check on whether drop-down item padding is set.
 */
namespace DevExpress.XamarinForms.Editors {
	interface IItemsController : IEditController {
		bool IsDropDownItemPaddingSet();
	}
}
