/*
 * The home page shown first in the detail pane: a large centred app name and a line pointing to
 * the menu.
 */
using Xamarin.Forms;

namespace pelrevan
{
    public class MainPageCSDetail : ContentPage
    {
        public MainPageCSDetail()
        {
            Title = "Home";
            Content = new StackLayout
            {
                Children =
                {
                    new Label { Text = "InaCORS", FontSize = 24, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = "Indonesian Continuously Operating Reference Stations: open Map or Site list from the menu.", HorizontalTextAlignment = TextAlignment.Center }
                }
            };
        }
    }
}
