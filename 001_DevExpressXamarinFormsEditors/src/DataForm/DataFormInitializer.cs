/*
 * Initializes the data form assembly by delegating to the core library's initializer.
 */
using DevExpress.XamarinForms.Core;

namespace DevExpress.XamarinForms.DataForm {
    [Initializer]
    public static class Initializer {
        public static void Init() {
            DevExpress.XamarinForms.Core.Initializer.Init();
        }
    }
}
