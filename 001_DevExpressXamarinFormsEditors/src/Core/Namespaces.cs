// Namespaces that first-commit files import without using a type of them in this build.
namespace DevExpress.Data.Native { }
namespace DevExpress.XamarinForms.Core.Data { }
namespace DevExpress.XamarinForms.Core.Utils.Helpers { }
