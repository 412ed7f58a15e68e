/*
 * Defines a resource dictionary whose entries come from the compiled Themes/StylesCore.xaml when
 * an instance is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Editors.Themes {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Themes/StylesCore.xaml")]
    public partial class StylesCore : ResourceDictionary {
        public StylesCore() {
            // Loads the XAML-declared resources into this dictionary; without this call the
            // dictionary stays empty.
            InitializeComponent();
        }
    }
}
