/*
 * The main page, with a menu pane and a navigation detail. Picking a menu item creates a page of
 * its TargetType, titles it, shows it in a new NavigationPage and closes the menu.
 */
using System;

using Xamarin.Forms;

namespace pelrevan
{
    public class MainPageCS : MasterDetailPage
    {
        MainPageCSMaster masterPage;

        public MainPageCS()
        {
            masterPage = new MainPageCSMaster();
            Master = masterPage;
            Detail = new NavigationPage(new MainPageCSDetail());
            masterPage.ListView.ItemSelected += OnItemSelected;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MainPageCSMenuItem;
            if (item == null)
            {
                return;
            }

            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;
            Detail = new NavigationPage(page);
            IsPresented = false;
            // Clearing the selection lets the same item be picked again; the null check above
            // skips the event this raises.
            masterPage.ListView.SelectedItem = null;
        }
    }
}
