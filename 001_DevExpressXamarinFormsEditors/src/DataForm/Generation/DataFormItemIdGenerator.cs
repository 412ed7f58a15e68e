/*
 * Hands out unique item ids as decimal strings from a lock-protected counter whose first value is
 * 1.
 */
namespace DevExpress.XamarinForms.DataForm
{
    internal static class DataFormItemIdGenerator
    {
        static readonly object lockObject = new object();
        static int lastId = 0;
        public static string GetNext() {
            lock(lockObject) {
                lastId++;
                return lastId.ToString();
            }
        }
    }
}
