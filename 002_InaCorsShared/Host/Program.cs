// Plays the platform for the InaCORS app: creates App, sends start, shows the current page as text and passes typed gestures to it.
using System;
using System.Linq;
using System.Text;
using System.Threading;

using DevExpress.XamarinForms.DataGrid;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Xamarin.Forms;

namespace pelrevan
{
    static class Host
    {
        const string Gestures = "gestures: menu <n|title> | tap <row> | press <field> | pull | filter <field> <text> | "
            + "pin <site> | tapat <x> <y> | button | search <text> | pick <n> | sleep | resume | show | quit";

        static App app;

        static void Main()
        {
            // Alerts are printed instead of shown, with the cancel text in brackets, and each is
            // answered with false. The handler is attached before App is created so alerts raised
            // during startup are also caught.
            Page.AlertRequested += (s, a) =>
            {
                Console.WriteLine("*** alert: " + a.Title + Environment.NewLine + a.Message + Environment.NewLine + "[" + a.Cancel + "]");
                a.SetResult(false);
            };
            app = new App();
            app.SendStart();
            Console.WriteLine(Gestures);
            Console.Write(Settle());
            string line;
            // The loop ends when the app asks to quit, at end of input, or on a typed "quit". The
            // app's request is checked first, so no further line is read after it.
            while (!app.IsQuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    // The line is split into at most three tokens, so the third keeps the rest of
                    // the line. For example, "filter Kota Banda Aceh" gives field Kota and text
                    // "Banda Aceh". An empty line gives no tokens and fails on g[0].
                    Gesture(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e)
                {
                    // Any failure (a bad number, no matching element, an unknown gesture) is
                    // reported with the gesture list, and the loop goes on.
                    Console.WriteLine("? " + e.Message + Environment.NewLine + Gestures);
                }
                // Once the app has asked to quit, its page is not rendered again.
                if (!app.IsQuitRequested)
                {
                    Console.Write(Settle());
                }
            }
            Console.WriteLine("app ended");
        }

        /// <summary>
        /// The main page must be a MasterDetailPage; any other page makes this cast throw.
        /// </summary>
        static MasterDetailPage Root => (MasterDetailPage)app.MainPage;

        /// <summary>
        /// A NavigationPage detail is unwrapped to its current page.
        /// </summary>
        static Page Detail => Root.Detail is NavigationPage navigation ? navigation.CurrentPage : Root.Detail;

        /// <summary>
        /// The first ListView under the master pane; the pane must contain one.
        /// </summary>
        static ListView Menu => Root.Master.Descendants().OfType<ListView>().First();

        /// <summary>
        /// The first element of type T on the detail page; none makes First throw, which the loop
        /// reports. Grid and map gestures therefore act on the first grid or map only.
        /// </summary>
        static T Find<T>() where T : Element => Detail.Descendants().OfType<T>().First();

        static void Gesture(string[] g)
        {
            // Null when the gesture has no argument.
            string arg = g.Length > 1 ? g[1] : null;
            switch (g[0])
            {
                case "menu":
                    var items = Menu.ItemsSource.Cast<MainPageCSMenuItem>().ToList();
                    // A number picks the menu row by index. Otherwise the rest of the line is
                    // matched to a title, ignoring case: "menu site list" looks for "site list",
                    // and no match gives -1.
                    int index = int.TryParse(arg, out int n) ? n : items.FindIndex(i => i.Title.Equals(Rest(g), StringComparison.OrdinalIgnoreCase));
                    // The menu pane is opened first, as a user would do before tapping a row.
                    Root.IsPresented = true;
                    Menu.NotifyRowTapped(index);
                    break;
                case "tap": Find<DataGridView>().TapRow(int.Parse(arg)); break;
                case "press": Find<DataGridView>().LongPressColumn(arg); break;
                case "pull": Find<DataGridView>().PullToRefresh(); break;
                case "filter": Find<DataGridView>().SetFilterText(arg, g.Length > 2 ? g[2] : ""); break;
                case "pin":
                    MapView map = Find<MapView>();
                    // Taps the point of the first graphic, across all overlays, whose "site"
                    // attribute equals the argument; no such graphic makes First throw.
                    map.Tap((MapPoint)map.GraphicsOverlays.SelectMany(o => o.Graphics.ToArray()).First(p => p.Attributes["site"].ToString() == arg).Geometry);
                    break;
                // Needs both coordinates; a missing y fails on g[2].
                case "tapat": Find<MapView>().Tap(new Point(double.Parse(arg), double.Parse(g[2]))); break;
                case "button": Find<MapView>().PressCalloutButton(); break;
                case "search":
                    SearchBar bar = Find<SearchBar>();
                    // The text is set before the search is raised so the search handler reads it.
                    bar.Text = Rest(g);
                    bar.OnSearchButtonPressed();
                    break;
                case "pick": Find<Picker>().SelectedIndex = int.Parse(arg); break;
                case "sleep": app.SendSleep(); break;
                case "resume": app.SendResume(); break;
                // Does nothing; the loop prints the page after every gesture anyway.
                case "show": break;
                default: throw new ArgumentException("unknown gesture " + g[0]);
            }
        }

        /// <summary>
        /// Joins the tokens after the first with single spaces; given the three-way split there are
        /// at most two.
        /// </summary>
        static string Rest(string[] g) => string.Join(" ", g.Skip(1));

        // The page once it has stopped changing (the app loads in the background).
        static string Settle()
        {
            string last = null, text = Render();
            // The page is rendered every half second until two renders in a row match, giving up
            // after 20 rounds, about ten seconds. The last render is returned either way.
            for (int i = 0; i < 20 && text != last; i++)
            {
                Thread.Sleep(500);
                // Actions queued through Device are run between looks so they can change the page
                // before it is rendered again.
                Device.RunQueuedActions();
                last = text;
                text = Render();
            }
            return text;
        }

        static string Render()
        {
            var sb = new StringBuilder();
            // The menu line lists each item's Id and Title, marked "(open)" while the master pane
            // is shown.
            sb.AppendLine("menu" + (Root.IsPresented ? " (open)" : "") + ": " + string.Join(" | ", Menu.ItemsSource.Cast<MainPageCSMenuItem>().Select(i => i.Id + " " + i.Title)));
            sb.AppendLine("== " + Detail.Title + " ==");
            foreach (Element e in Detail.Descendants())
            {
                switch (e)
                {
                    case Label label:
                        sb.AppendLine(label.Text);
                        break;
                    case SearchBar bar:
                        sb.AppendLine("search: [" + bar.Text + "] " + bar.Placeholder);
                        break;
                    case Picker picker:
                        // Each picker item is listed with its index; the selected one ends in "*".
                        sb.AppendLine("picker: " + string.Join(", ", picker.Items.Select((s, i) => i + " " + s + (i == picker.SelectedIndex ? " *" : ""))));
                        break;
                    case DataGridView grid:
                        // Shows each column's filter value, then the grid's visible rows.
                        sb.AppendLine("filter: " + string.Join(" | ", grid.Columns.Select(c => c.FieldName + "=" + c.AutoFilterValue)) + (grid.IsRefreshing ? " (refreshing)" : ""));
                        foreach (GridRowInfo row in grid.VisibleRows)
                        {
                            // Rows are indented two spaces per level; only data rows show their
                            // handle.
                            sb.AppendLine(new string(' ', row.Level * 2) + (row.IsGroupRow ? "" : "#" + row.RowHandle + " ") + row);
                        }
                        break;
                    case MapView map:
                        // Each pin shows its site, the file name of its picture, map coordinates
                        // to four decimals and the screen position rounded to whole units. A
                        // symbol that is not a picture marker makes the cast throw.
                        foreach (var pin in map.GraphicsOverlays.SelectMany(o => o.Graphics.ToArray()))
                        {
                            var point = (MapPoint)pin.Geometry;
                            Point screen = map.LocationToScreen(point);
                            string file = ((PictureMarkerSymbol)pin.Symbol).Uri.Segments.Last();
                            sb.AppendLine(string.Format("pin {0} {1} at {2:0.####}, {3:0.####} (screen {4:0}, {5:0})", pin.Attributes["site"], file, point.X, point.Y, screen.X, screen.Y));
                        }
                        if (map.IsCalloutVisible)
                        {
                            sb.AppendLine("callout: " + map.Callout.Title + " / " + map.Callout.Detail + " [button]");
                        }
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
