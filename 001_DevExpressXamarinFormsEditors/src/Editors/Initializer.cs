/*
 * Initializes the editors library only by calling the core library's Init.
 */
using DevExpress.XamarinForms.Core.Themes;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Editors {
    public static class Initializer {
        public static void Init() {
            DevExpress.XamarinForms.Core.Initializer.Init();
        }
    }
}
