/*
 * Declares calls that send start, end, error and clear icon clicks and completion to an editor. It
 * also has flags for whether click handlers exist, and events announcing handler and icon property
 * changes.
 */
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors {
	interface IEditController : IElementController {
		void SendStartIconClicked();
		void SendEndIconClicked();
		void SendErrorIconClicked();
		bool SendClearIconClicked();
		void SendCompleted();
		bool HasStartIconClickedHandler { get; }
		bool HasEndIconClickedHandler { get; }
		bool HasErrorIconClickedHandler { get; }
		bool HasClearIconClickedHandler { get; }
		event System.EventHandler<IconClickedEventArgs> IconClickedHandlerChanged;
		event System.EventHandler<IconPropertyChangedArgs> IconPropertyChanged;
	}
}
