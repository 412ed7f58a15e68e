/*
 * Resource dictionary that fills itself from its paired XAML markup when constructed.
 */
using DevExpress.XamarinForms.Core;
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Editors.Themes {
    public partial class DarkTheme : ResourceDictionary {
        public DarkTheme() {
            // Without this call, the entries declared in XAML are never loaded.
            InitializeComponent();
        }
    }
}
