/*
 * Holds one property's validation result. The private constructor forces use of Valid or Error, so
 * HasError and ErrorMessage start out consistent.
 */
namespace DevExpress.XamarinForms.DataForm.Validation
{
    internal class ErrorInfo
    {
        public bool HasError { get; set; }
        public string ErrorMessage { get; set; }

        ErrorInfo()
        {
        }

        public static ErrorInfo Valid()
        {
            return new ErrorInfo { HasError = false };
        }

        public static ErrorInfo Error(string message)
        {
            return new ErrorInfo { HasError = true, ErrorMessage = message };
        }
    }
}
