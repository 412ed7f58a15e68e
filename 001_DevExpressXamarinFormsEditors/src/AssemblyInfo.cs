using System.Diagnostics.CodeAnalysis;
[assembly: SuppressMessage("Reliability", "CA2008:Do not create tasks without passing a TaskScheduler")]
[assembly: SuppressMessage("Maintainability", "CA1506:Avoid excessive class coupling", Justification = "<Pending>", Scope = "member", Target = "~M:DevExpress.XamarinForms.Editors.Themes.TextEditStyle.SetupShell")]
[assembly: SuppressMessage("Maintainability", "CA1502:Avoid excessive complexity", Justification = "<Pending>", Scope = "member", Target = "~M:DevExpress.XamarinForms.Editors.Themes.TextEditStyle.SetupShell")]
