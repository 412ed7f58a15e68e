/*
 * Asks a platform-registered culture service whether the device uses a 24-hour clock. It returns
 * null when the lookup throws or no service is registered, so callers can fall back to culture
 * patterns.
 */
namespace DevExpress.XamarinForms.Editors.Internal {
    using Xamarin.Forms;
    static class PlatformCultureFormat {
        public static bool? Is24HourFormatCulture {
            get {
                IPlatformCultureService platformCultureService;
                try {
                    platformCultureService = DependencyService.Get<IPlatformCultureService>();
                } catch {
                    return null;
                }
                if(platformCultureService != null)
                    return platformCultureService.Is24HourFormatCulture;
                return null;
            }
        }
    }
}
