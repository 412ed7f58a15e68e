/*
 * Supplies the menu pane of a master-detail page: it loads the XAML, binds a private view model
 * holding four fixed menu entries, and exposes the XAML list view through a public field.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace pelrevan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageCSMaster : ContentPage
    {
        public ListView ListView;

        public MainPageCSMaster()
        {
            InitializeComponent();

            BindingContext = new MainPageCSMasterViewModel();
            // MenuItemsListView is only filled in by InitializeComponent, so this copy must follow
            // that call or the field would hold null.
            ListView = MenuItemsListView;
        }

        class MainPageCSMasterViewModel : INotifyPropertyChanged
        {
            public ObservableCollection<MainPageCSMenuItem> MenuItems { get; set; }

            public MainPageCSMasterViewModel()
            {
                // Home sets no TargetType, so it keeps the MainPageCSDetail default from the item
                // constructor; the other entries overwrite it because object initializers run
                // after the constructor.
                MenuItems = new ObservableCollection<MainPageCSMenuItem>(new[]
                {
                    new MainPageCSMenuItem { Id = 0, Title = "Home", IconSource="home.png" },
                    new MainPageCSMenuItem { Id = 1, Title = "Map", TargetType = typeof(MapPage),IconSource="locationmap.png" },
                    new MainPageCSMenuItem { Id = 2, Title = "Site list", TargetType = typeof(SiteTable),IconSource="bulletedlist.png" },
                    new MainPageCSMenuItem { Id = 3, Title = "Log Out", TargetType = typeof(CloseApp),IconSource="logout.png"},
                });
            }

            #region INotifyPropertyChanged Implementation
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName supplies the calling property's name when none is passed.
            /// </summary>
            void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                if (PropertyChanged == null)
                    return;

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
