// Namespaces that the library's files import and whose types the library does not hold.
namespace DevExpress.Data.Native { }
namespace DevExpress.XamarinForms.Core.Data { }
namespace DevExpress.XamarinForms.Core.Utils.Helpers { }
