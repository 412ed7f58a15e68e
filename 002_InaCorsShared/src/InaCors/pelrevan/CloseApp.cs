/*
 * Opening this page clears the login token and asks the app to quit.
 */
using Xamarin.Forms;

namespace pelrevan
{
    public class CloseApp : ContentPage
    {
        public CloseApp()
        {
            App.Token = null;
            Application.Current.Quit();
        }
    }
}
