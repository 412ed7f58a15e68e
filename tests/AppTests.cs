using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using DevExpress.XamarinForms.DataGrid;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using pelrevan;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace InaCors.Tests
{
    // The platform's main loop: runs the actions queued for the main thread; OnMainThread is true inside it.
    static class MainLoop
    {
        [ThreadStatic] static bool running;

        public static bool OnMainThread => running;

        public static void Run()
        {
            running = true;
            Device.RunQueuedActions();
            running = false;
        }
    }

    [CollectionDefinition("InaCORS app", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<InaCorsServerFixture> { }

    // The app through App as the platform starts it, against stubs/InaCorsServer.
    [Collection("InaCORS app")]
    public class AppTests : IDisposable
    {
        readonly InaCorsServerFixture server;
        readonly List<AlertArguments> alerts = new List<AlertArguments>();

        public AppTests(InaCorsServerFixture server)
        {
            this.server = server;
            Page.AlertRequested += OnAlert;
        }

        public void Dispose() => Page.AlertRequested -= OnAlert;

        void OnAlert(object sender, AlertArguments alert)
        {
            lock (alerts)
            {
                alerts.Add(alert);
            }
            alert.SetResult(false);
        }

        AlertArguments LastAlert()
        {
            WaitFor(() => alerts.Count > 0);
            lock (alerts)
            {
                return alerts[alerts.Count - 1];
            }
        }

        static App Start()
        {
            var app = new App();
            app.SendStart();
            return app;
        }

        static Page Choose(App app, string title)
        {
            var main = (MasterDetailPage)app.MainPage;
            ListView menu = ((MainPageCSMaster)main.Master).ListView;
            main.IsPresented = true;
            menu.SelectedItem = menu.ItemsSource.Cast<MainPageCSMenuItem>().First(i => i.Title == title);
            return ((NavigationPage)main.Detail).CurrentPage;
        }

        static T Find<T>(Page page) => page.Descendants().OfType<T>().First();

        static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(50);
                MainLoop.Run();
            }
            Assert.True(condition(), "timed out");
        }

        // Whether the map's overlays were changed off the main loop.
        static Func<bool> ChangedOffMainThread(MapView map)
        {
            bool off = false;
            map.GraphicsOverlays.CollectionChanged += (s, e) => off |= !MainLoop.OnMainThread;
            return () => off;
        }

        static List<Graphic> Pins(MapView map) => map.GraphicsOverlays.SelectMany(o => o.Graphics.ToArray()).ToList();

        static string PinSites(MapView map) => string.Join(" ", Pins(map).Select(p => p.Attributes["site"]).OrderBy(s => s));

        static Graphic Pin(MapView map, string site) => Pins(map).First(p => (string)p.Attributes["site"] == site);

        static string PinFile(MapView map, string site) => ((PictureMarkerSymbol)Pin(map, site).Symbol).Uri.Segments.Last();

        static MapView OpenMap(App app, out MapPage page)
        {
            page = (MapPage)Choose(app, "Map");
            MapView map = Find<MapView>(page);
            WaitFor(() => Pins(map).Count == 7);
            return map;
        }

        static IEnumerable<string> Shown(DataGridView grid) =>
            grid.VisibleRows.Select(r => r.IsGroupRow ? r.GroupValue + " " + r.Count : ((SiteRecord)r.Item).Sitecode);

        static int Handle(DataGridView grid, string site) =>
            grid.VisibleRows.First(r => !r.IsGroupRow && ((SiteRecord)r.Item).Sitecode == site).RowHandle;

        [Fact]
        public void StartShowsTheMenuAndHome()
        {
            App app = Start();

            var main = Assert.IsType<MainPageCS>(app.MainPage);
            ListView menu = ((MainPageCSMaster)main.Master).ListView;
            Assert.Equal(new[] { "Home", "Map", "Site list", "Log Out" }, menu.ItemsSource.Cast<MainPageCSMenuItem>().Select(i => i.Title));
            Assert.Contains(((Grid)menu.Header).Children.OfType<Label>(), l => l.Text == "InaCORS");
            Assert.IsType<MainPageCSDetail>(((NavigationPage)main.Detail).CurrentPage);
            Assert.Equal(true, app.Properties["isActive"]);
        }

        [Fact]
        public void MenuShowsThePageOfTheItem()
        {
            App app = Start();

            Page page = Choose(app, "Site list");

            Assert.IsType<SiteTable>(page);
            Assert.Equal("Site list", page.Title);
            Assert.False(((MasterDetailPage)app.MainPage).IsPresented);
            Assert.IsType<MapPage>(Choose(app, "Map"));
            Assert.IsType<MainPageCSDetail>(Choose(app, "Home"));
        }

        [Fact]
        public void SiteListGroupsSortsAndFilters()
        {
            DataGridView grid = Find<DataGridView>(Choose(Start(), "Site list"));

            Assert.Equal(new[] { "Connected 5", "BAKO", "BTNG", "CBTN", "CJKT", "CSMG", "Disconnected 3", "BAK1", "CPAL", "CSBY" }, Shown(grid));
            GridRowInfo bako = grid.VisibleRows.First(r => r.RowHandle == Handle(grid, "BAKO"));
            Assert.Equal(new object[] { "BAKO", "JAWA BARAT", "KABUPATEN BOGOR", "Connected" }, bako.Cells.Take(4));
            Assert.Equal("Count = 5", grid.VisibleRows[0].Summary);

            grid.SetFilterText("Provinsi", "jawa");

            Assert.Equal(new[] { "Connected 1", "BAKO", "Disconnected 2", "BAK1", "CSBY" }, Shown(grid));
        }

        [Fact]
        public void TapOnRowShowsSiteInfo()
        {
            DataGridView grid = Find<DataGridView>(Choose(Start(), "Site list"));

            grid.TapRow(Handle(grid, "BAKO"));

            AlertArguments alert = LastAlert();
            Assert.Equal("SITE Info", alert.Title);
            Assert.Equal("Close", alert.Cancel);
            Assert.Contains("Site : BAKO", alert.Message);
            Assert.Contains(" Bujur : 106° 50' 56.0832\" E", alert.Message);
            Assert.Contains(" Lintang : 6° 29' 27.7980\" S", alert.Message);
            Assert.Contains("  Type :SEPT POLARX5", alert.Message);
            Assert.Contains("  Serial Number : 10170014", alert.Message);
        }

        [Fact]
        public void LongPressOnColumnGroupsByIt()
        {
            DataGridView grid = Find<DataGridView>(Choose(Start(), "Site list"));

            grid.LongPressColumn("Provinsi");

            Assert.True(grid.Columns.GetColumnByFieldName("Provinsi").IsGrouped);
            Assert.Contains(grid.VisibleRows, r => r.IsGroupRow && r.Level == 1 && r.GroupColumn.FieldName == "Provinsi" && (string)r.GroupValue == "JAWA BARAT" && r.Count == 1);
            grid.LongPressColumn("IconInfo");
            Assert.Contains(grid.VisibleRows, r => r.IsGroupRow && r.Level == 2 && r.GroupColumn.FieldName == "IconInfo");
        }

        [Fact]
        public void PullToRefreshReloadsTheSites()
        {
            DataGridView grid = Find<DataGridView>(Choose(Start(), "Site list"));
            using (server.Edit("sites.json", "\"CPAL\", \"networkServerHostName\": \"nrtk1.inacors.local\", \"receivingData\": false",
                "\"CPAL\", \"networkServerHostName\": \"nrtk1.inacors.local\", \"receivingData\": true"))
            {
                grid.PullToRefresh();
            }

            Assert.False(grid.IsRefreshing);
            Assert.Equal(new[] { "Connected 6", "BAKO", "BTNG", "CBTN", "CJKT", "CPAL", "CSMG", "Disconnected 2", "BAK1", "CSBY" }, Shown(grid));
        }

        [Fact]
        public void MapShowsAPinPerSiteAndReloadsEveryMinute()
        {
            MapView map = OpenMap(Start(), out _);
            Func<bool> changedOffMainThread = ChangedOffMainThread(map);

            Assert.Equal("BAK1 BAKO CBTN CJKT CPAL CSBY CSMG", PinSites(map));
            Assert.Equal("GreenPin1LargeB.png", PinFile(map, "BAKO"));
            Assert.Equal("RedPin1LargeB.png", PinFile(map, "BAK1"));

            using (server.Edit("sites.json", "\"BAK1\", \"networkServerHostName\": \"nrtk1.inacors.local\", \"receivingData\": false",
                "\"BAK1\", \"networkServerHostName\": \"nrtk1.inacors.local\", \"receivingData\": true"))
            {
                WaitFor(() => Pins(map).Count == 7 && PinFile(map, "BAK1") == "GreenPin1LargeB.png", 75);
            }
            Assert.False(changedOffMainThread());
        }

        [Fact]
        public void TapOnPinShowsCalloutWhoseButtonShowsSiteInfo()
        {
            MapView map = OpenMap(Start(), out _);

            map.Tap((MapPoint)Pin(map, "BAKO").Geometry);

            Assert.True(map.IsCalloutVisible);
            Assert.Equal("BAKO", map.Callout.Title);
            Assert.Equal("JAWA BARAT, KABUPATEN BOGOR", map.Callout.Detail);

            map.PressCalloutButton();

            AlertArguments alert = LastAlert();
            Assert.Equal("SITE Info", alert.Title);
            Assert.Contains("Site : BAKO", alert.Message);
            Assert.False(map.IsCalloutVisible);

            map.Tap((MapPoint)Pin(map, "CSBY").Geometry);
            Assert.True(map.IsCalloutVisible);
            map.Tap(new Xamarin.Forms.Point(1, 1));
            Assert.False(map.IsCalloutVisible);
        }

        [Fact]
        public void SearchShowsMatchingPinsAndPickerSetsPlaceholder()
        {
            MapView map = OpenMap(Start(), out MapPage page);
            SearchBar bar = Find<SearchBar>(page);
            Func<bool> changedOffMainThread = ChangedOffMainThread(map);

            bar.Text = "jawa";
            bar.OnSearchButtonPressed();
            WaitFor(() => PinSites(map) == "BAK1 BAKO CSBY");

            bar.Text = "sby";
            bar.OnSearchButtonPressed();
            WaitFor(() => PinSites(map) == "CSBY");

            bar.Text = "XYZ";
            bar.OnSearchButtonPressed();
            Assert.Equal("Site : XYZ tidak ditemukan", LastAlert().Message);
            Assert.Equal(("CSBY", ""), (PinSites(map), bar.Text));
            Assert.False(changedOffMainThread());

            Picker picker = Find<Picker>(page);
            picker.SelectedIndex = picker.Items.IndexOf("Provinsi");
            Assert.Equal("Cari Provinsi", bar.Placeholder);
        }

        [Fact]
        public void LogOutSignsOutAndEndsTheApp()
        {
            App app = Start();
            App.Login();
            Assert.NotNull(App.Token);

            Choose(app, "Log Out");

            Assert.Null(App.Token);
            Assert.True(app.IsQuitRequested);
        }

        [Fact]
        public void MapShowsOnlyThisNetworkServersSitesAndOfTheBSitesOnlyBakoAndBak1()
        {
            MapView map = OpenMap(Start(), out MapPage page);
            Site site(string code, string host) => new Site { siteCode = code, networkServerHostName = host };

            page.ShowSites(new SiteResponse
            {
                Sites = new List<Site>
                {
                    site("BAKO", App.serverHostName), site("bak1", App.serverHostName), site("BTNG", App.serverHostName),
                    site("BXYZ", App.serverHostName), site("CJKT", App.serverHostName), site("CMAK", "nrtk2.inacors.local")
                }
            });

            Assert.Equal("BAKO bak1 CJKT", string.Join(" ", Pins(map).Select(p => p.Attributes["site"])));
        }

        [Fact]
        public void BothPagesParseTheSrgiTableAlike()
        {
            App app = Start();
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("id-ID");
            Choose(app, "Site list");
            List<SrgiSite> fromTable = App.srgi;
            Choose(app, "Map");
            List<SrgiSite> fromMap = App.srgi;
            CultureInfo.CurrentCulture = culture;

            Assert.NotSame(fromTable, fromMap);
            Assert.Equal(9, fromMap.Count);
            Assert.Equal(System.Text.Json.JsonSerializer.Serialize(fromTable), System.Text.Json.JsonSerializer.Serialize(fromMap));
            SrgiSite bako = fromMap.Find(s => s.SITE == "BAKO");
            Assert.Equal(new[] { "106", "50", "56.0832", "6", "29", "27.7980", "S" }, new[] { bako.BD, bako.BM, bako.BS, bako.LD, bako.LM, bako.LS, bako.LKODE });
            Assert.Equal(158.193, bako.TINGGIELIPSOID);
            Assert.Equal(("JAWA BARAT", "KABUPATEN BOGOR"), (bako.PROVINSI, bako.KOTA));

            // a failed download keeps the table already had
            string csv = Path.Combine(server.DataPath, "inacorssrgi.csv");
            File.Move(csv, csv + ".away");
            try
            {
                Choose(app, "Site list");
                Choose(app, "Map");
            }
            finally
            {
                File.Move(csv + ".away", csv);
            }
            Assert.Same(fromMap, App.srgi);
        }

        [Fact]
        public void SearchMatchesSiteCodeOrProvinceOfSitesInTheSrgiTable()
        {
            MapView map = OpenMap(Start(), out MapPage page);
            Site site(string code) => new Site { siteCode = code, networkServerHostName = App.serverHostName };
            var response = new SiteResponse { Sites = new List<Site> { site("BAKO"), site("CBTN"), site("CSBY"), site("CSMG"), site("BTNG") } };
            SearchBar bar = Find<SearchBar>(page);

            bar.Text = "Banten";
            page.ShowFindResult(response);
            Assert.Equal("BTNG CBTN", PinSites(map));

            bar.Text = "S";
            page.ShowFindResult(response);
            Assert.Equal("CSBY", PinSites(map));
        }

        [Fact]
        public void MapAndListGiveTheSameSiteInfo_AndTheMapFallsBackToDegreesWithoutSrgi()
        {
            MapView map = OpenMap(Start(), out _);

            map.Tap((MapPoint)Pin(map, "CSMG").Geometry);
            Assert.Equal("", map.Callout.Detail);
            map.PressCalloutButton();
            Assert.Contains(" Bujur : " + (1.9271974121 * (180.0 / Math.PI)).ToString() + Environment.NewLine, LastAlert().Message);
            Assert.DoesNotContain("SRGI", LastAlert().Message);
        }
    }
}
