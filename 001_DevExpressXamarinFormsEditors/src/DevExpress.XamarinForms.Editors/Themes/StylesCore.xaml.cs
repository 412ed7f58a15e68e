using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace DevExpress.XamarinForms.Editors.Themes {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StylesCore : ResourceDictionary {
	}
}
