/*
 * Shows a map of receiver sites that refreshes itself, with a search filter and a details popup
 * for each site. Initialize first downloads a host name and a CSV of reference coordinates,
 * blocking on each, into App.serverHostName and App.srgi. It then builds the map and starts
 * polling the sites API. GetSites/ShowSites and FindSites/ShowFindResult fill the shared overlay
 * field with pins from createGraphicSymbol. Tapping a pin reads those pins' attributes back and
 * joins them with the matching SrgiSite row to build the callout and alert text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using RestSharp;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using System.Security.Cryptography.X509Certificates;


namespace pelrevan
{
    public partial class MapPage : ContentPage
    {
        private Map myMap;
        /// <summary>
        /// Overlay that tap identification searches. ShowSites clears and refills it in place,
        /// while ShowFindResult swaps in a new instance, so later taps and refreshes work on
        /// whichever instance it holds.
        /// </summary>
        private GraphicsOverlay overlay = new GraphicsOverlay();
        /// <summary>
        /// Copied on every timer tick from the application property "isActive" and gates whether
        /// that tick fetches anything.
        /// </summary>
        bool isActive;
        /// <summary>
        /// Reset by both display methods, but only ShowSites increments it.
        /// </summary>
        int siteCount;
        /// <summary>
        /// Number of timer ticks since RunUpdateLoop started.
        /// </summary>
        int loopCount;

        public MapPage()
        {
            InitializeComponent();
            Title = "Add Site (Renderer)";
            Initialize();
        }

        private void Initialize()
        {
            App.currentPage = "SiteMap";
            ArcGISRuntimeEnvironment.SetLicense("YOUR_ARCGIS_RUNTIME_LICENSE");

            // Order matters: the host name and SRGI list must be in App before the first GetSites
            // callback filters on them and before any tap looks up SRGI rows. Both calls block
            // this constructor for up to 10000 ms each.
            GetServerHostName();
            GetInacorsSRGI();
            CreateMap();
            RunUpdateLoop();        
        }

        private void OnPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;

            // SelectedIndex is -1 when nothing is selected, and indexing Items with it would
            // throw.
            if (selectedIndex != -1)
            {
                MySearchBar.Placeholder = string.Format("Cari {0}", picker.Items[selectedIndex]);
            }
        }

        private void CreateMap()
        {
            // Base point for the initial view, not a map centre on its own.
            double lon0 = 106.8489121;
            double lat0 = -6.491054903;

            Basemap vectorBasemap = new Basemap(new ArcGISTiledLayer(new Uri("https://basemap.example/rbi/rest/services/BASEMAP/Rupabumi_Indonesia/MapServer")));
            myMap = new Map(vectorBasemap);
            myMap.LoadAsync();

            // The envelope is centred at about (117.85, -2.49) and spans 47° by 17°, so the first
            // view covers roughly 94.35°–141.35° longitude and 10.99°S–6.01°N.
            Envelope envelope = new Envelope(new MapPoint(lon0 + 11.0, lat0 + 4.0, SpatialReferences.Wgs84),
                47.0, 17.0);
            myMap.InitialViewpoint = new Viewpoint(envelope);
            MyMapView.Map = myMap;

            MyMapView.GeoViewTapped += async (s, e) =>
            {
                double tolerance = 10;
                int maxResults = 1;
                bool returnPopupsOnly = false;

                // Searches only the current overlay field, within 10 device-independent units of
                // the tap, and returns at most one graphic.
                IdentifyGraphicsOverlayResult identifyResults = await MyMapView.IdentifyGraphicsOverlayAsync(overlay, e.Position, tolerance, returnPopupsOnly, maxResults);

                if (identifyResults.Graphics.Count > 0)
                {
                    IDictionary<string, object> attributes = identifyResults.Graphics[0].Attributes;
                    // These keys are exactly the ones createGraphicSymbol adds, so any graphic in
                    // the overlay has all of them.
                    string sitecode = attributes["site"].ToString();

                    var latitude = attributes["latitude"];
                    var longitude = attributes["longitude"];
                    var height = attributes["height"];
                    string recType = attributes["rectype"].ToString();
                    string recfirmware = attributes["recfirmware"].ToString();
                    string recserialnumber = attributes["recserialnumber"].ToString();
                    bool connected = Convert.ToBoolean(attributes["connected"]);
                    string status = Convert.ToBoolean(attributes["connected"]) == true ? "Connected" : "Disconnected";

                    // The API stores coordinates in radians. For example, 1.8648 rad × 57.29578 ≈
                    // 106.85°.
                    double longitudeDeg = Convert.ToDouble(longitude) * (180.0 / Math.PI);
                    double latitudeDeg = Convert.ToDouble(latitude) * (180.0 / Math.PI);

                    string antennaType = attributes["antennaType"].ToString();
                    string antennaSerialNumber = attributes["antennaSerialNumber"].ToString();

                    // This is a substring match on the upper-cased code, so the first SRGI row
                    // whose SITE contains the code wins, and the result is null when no row
                    // matches.
                    SrgiSite srgi = App.srgi.Find(x => x.SITE.Contains(sitecode.ToUpper()));

                    Label tapResult = new Label() { FontSize = 20 };
                    FormattedString infoTap = new FormattedString();
                    infoTap.Spans.Add(new Span { Text = "Site : " + sitecode + Environment.NewLine, FontAttributes = FontAttributes.Bold, });
                    infoTap.Spans.Add(new Span { Text = "Status : " + status + Environment.NewLine });
                    infoTap.Spans.Add(new Span { Text = "Position" + Environment.NewLine, FontAttributes = FontAttributes.Bold, });
                    // With an SRGI row, position comes from the CSV's degree/minute/second fields.
                    // Otherwise it falls back to the decimal degrees converted from the API.
                    if (srgi != null)
                    {
                        infoTap.Spans.Add(new Span { Text = "SRGI : " + Environment.NewLine });
                        // Longitude always gets the suffix "E", while latitude takes its
                        // hemisphere letter from the row's LKODE field.
                        infoTap.Spans.Add(new Span { Text = " Bujur : " + string.Format("{0}° {1}\' {2}\" E", srgi.BD, srgi.BM, srgi.BS) + Environment.NewLine });
                        infoTap.Spans.Add(new Span { Text = " Lintang : " + string.Format("{0}° {1}\' {2}\" {3}", srgi.LD, srgi.LM, srgi.LS, srgi.LKODE) + Environment.NewLine });
                        // "#,0.000" gives three decimals with grouping in the current culture. For
                        // example, 1234.5 becomes "1,234.500" in an English culture.
                        infoTap.Spans.Add(new Span { Text = " Tinggi Elipsoid : " + string.Format("{0:#,0.000}", srgi.TINGGIELIPSOID) + " m" + Environment.NewLine });
                        infoTap.Spans.Add(new Span { Text = " Propinsi : " + srgi.PROVINSI + Environment.NewLine });
                        infoTap.Spans.Add(new Span { Text = " Kota : " + srgi.KOTA + Environment.NewLine });
                    }
                    else
                    {
                        infoTap.Spans.Add(new Span { Text = " Bujur : " + longitudeDeg.ToString() + Environment.NewLine });
                        infoTap.Spans.Add(new Span { Text = " Lintang : " + latitudeDeg.ToString() + Environment.NewLine });
                        infoTap.Spans.Add(new Span { Text = " Tinggi Elipsoid : " + height + Environment.NewLine });
                    }

                    infoTap.Spans.Add(new Span { Text = "Receiver " + Environment.NewLine, FontAttributes = FontAttributes.Bold, });
                    infoTap.Spans.Add(new Span { Text = "  Type :" + recType + Environment.NewLine });
                    infoTap.Spans.Add(new Span { Text = "  Serial Number : " + recserialnumber + Environment.NewLine });
                    infoTap.Spans.Add(new Span { Text = "Firmware : " + recfirmware + Environment.NewLine });

                    infoTap.Spans.Add(new Span { Text = "Antenna" + Environment.NewLine, FontAttributes = FontAttributes.Bold, });
                    infoTap.Spans.Add(new Span { Text = "  Type : " + antennaType + Environment.NewLine });
                    infoTap.Spans.Add(new Span { Text = "  Serial Number : " + antennaSerialNumber + Environment.NewLine });

                    // The label is never placed on screen. Only its formatted text is read later
                    // by InfoButton_onclick_event.
                    tapResult.FormattedText = infoTap;
                    string title = sitecode;
                    string detail = "";
                    if (srgi != null)
                    {
                        detail = string.Format("{0}, {1}", srgi.PROVINSI, srgi.KOTA);
                    }
                    // Title is the site code. Detail is "province, city" when an SRGI row exists
                    // and empty otherwise.
                    var myCalloutDefinition = new CalloutDefinition(title, detail);

                    // assign info button image
                    RuntimeImage uiImage = new
                        RuntimeImage(new
                             Uri("https://image.flaticon.com/icons/png/128/277/277017.png"));
                    // Awaiting the load delays showing the callout until the button image has
                    // downloaded.
                    await uiImage.LoadAsync();
                    myCalloutDefinition.ButtonImage = uiImage;

                    // The lambda ignores the argument the callout passes and uses the label
                    // captured from this tap.
                    Action<Object> demoAction = lbl => InfoButton_onclick_event(tapResult);
                    myCalloutDefinition.OnButtonClick += demoAction;
                    // The callout is anchored at the screen point that was tapped, not at the
                    // pin's own location.
                    MyMapView.ShowCalloutForGeoElement(identifyResults.Graphics[0],
                        new Xamarin.Forms.Point(e.Location.X, e.Location.Y), myCalloutDefinition);
                }
                else
                {
                    // No results, dismiss the callout if it's visible
                    if (MyMapView.IsCalloutVisible)
                    {
                        // A tap on empty map closes any open callout.
                        MyMapView.DismissCallout();
                    }
                }
            };
        }

        /// <summary>
        /// Expects the Label built in the tap handler. The text shown is the concatenation of all
        /// its span texts, line breaks included.
        /// </summary>
        private void InfoButton_onclick_event(Object obj)
        {
            // The alert is not awaited, so the callout is dismissed while the alert is still open.
            DisplayAlert("SITE Info", ((Label)obj).FormattedText.ToString(), "Close");
            if (MyMapView.IsCalloutVisible)
            {
                MyMapView.DismissCallout();
            }
        }

        /// <summary>
        /// Fetches the server host name that ShowSites and ShowFindResult compare each site's
        /// networkServerHostName against. The response body is stored exactly as received, so any
        /// trailing whitespace or newline in the file would stop every site from matching.
        /// </summary>
        private void GetServerHostName()
        {
            var client = new RestClient(App.Address("https://files.example/mobilecors/nrtkserverhostname.txt"));
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            App.serverHostName = response.Content;
        }

        /// <summary>
        /// Downloads and parses the SRGI coordinate table that the tap handler and the search use
        /// for lookups.
        /// </summary>
        private void GetInacorsSRGI()
        {
            var client = new RestClient(App.Address("https://files.example/mobilecors/inacorssrgi.csv"));
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            // On failure, App.srgi keeps whatever value it had before.
            if (!response.IsSuccessful)
            {
                return;
            }

            var inacorsRaw = response.Content;

            List<SrgiSite> listSrgiSite = new List<SrgiSite>();

            // Rows split only on CRLF, so a file with bare LF endings would arrive as a single
            // line.
            string[] lines = inacorsRaw.Split("\r\n");
            foreach (string line in lines)
            {
                // Skips the header row, whose text starts with "SITE", and skips empty lines, such
                // as the one a trailing CRLF produces.
                if (!line.StartsWith("SITE") && line.Equals("") == false)
                {
                    SrgiSite srgiSite = new SrgiSite();
                    // Plain comma split with no quote handling. Each row must have at least 15
                    // fields, because indices 0–14 are read.
                    var vals = line.Split(',');
                    srgiSite.SITE = vals[0];
                    srgiSite.BD = vals[1];
                    srgiSite.BM = vals[2];
                    srgiSite.BS = vals[3];
                    srgiSite.BDD = vals[4];
                    srgiSite.BDRADIAN = vals[5];
                    srgiSite.LD = vals[6];
                    srgiSite.LM = vals[7];
                    srgiSite.LS = vals[8];
                    srgiSite.LKODE = vals[9];
                    srgiSite.LDD = vals[10];
                    srgiSite.LDRADIAN = vals[11];
                    // Invariant culture makes "123.456" parse the same way on devices whose locale
                    // uses a decimal comma.
                    srgiSite.TINGGIELIPSOID = Convert.ToDouble(vals[12], CultureInfo.InvariantCulture);
                    srgiSite.PROVINSI = vals[13];
                    srgiSite.KOTA = vals[14];
                    listSrgiSite.Add(srgiSite);
                }
            }
            // Replaces the whole list rather than merging into it.
            App.srgi = listSrgiSite;
        }

        /// <summary>
        /// Logs in, then requests all sites with the token in the X-SBC-Auth header. The response
        /// is handled in a callback rather than awaited here.
        /// </summary>
        public void GetSites()
        {
            App.Login();
            var client = new RestClient(App.Address("https://rtkserver.example/SBC/API/"));
            var request = new RestRequest("sites", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("X-SBC-Auth", App.Token);

            client.ExecuteAsync<SiteResponse>(request, response =>
            {
                if (response.ResponseStatus == ResponseStatus.Completed && response.Data != null)
                {
                    // The RestSharp callback may run off the UI thread, so drawing is posted to
                    // the main thread.
                    Device.BeginInvokeOnMainThread(() => ShowSites(response.Data));
                }
            });
        }

        /// <summary>
        /// Redraws every site on the configured host into the existing overlay. Any open callout is
        /// closed first, because its graphic is about to be removed.
        /// </summary>
        public void ShowSites(SiteResponse siteResponse)
        {
            if (MyMapView != null)
            {
                if (MyMapView.IsCalloutVisible)
                {
                    MyMapView.DismissCallout();
                }

                overlay.Graphics.Clear();
                siteCount = 0;
                foreach (Site site in siteResponse.Sites)
                {
                    if (site.networkServerHostName.Equals(App.serverHostName))
                    {
                        // Among codes starting with "b", only "bako" and "bak1" are kept. For
                        // example, "bdg1" is dropped while "cbd1" is kept.
                        if (site.siteCode.ToLower().StartsWith("b"))
                        {
                            if (site.siteCode.ToLower().Equals("bako") || site.siteCode.ToLower().Equals("bak1"))
                            {
                                Graphic symbol = createGraphicSymbol(site);
                                overlay.Graphics.Add(symbol);
                                siteCount++;
                            }
                        }
                        else
                        {
                            Graphic symbol = createGraphicSymbol(site);
                            overlay.Graphics.Add(symbol);
                            siteCount++;
                        }
                    }
                }

                // Re-adding the overlay ensures the view shows the field's current instance, even
                // if ShowFindResult had swapped it.
                MyMapView.GraphicsOverlays.Clear();
                MyMapView.GraphicsOverlays.Add(overlay);
            }
        }

        /// <summary>
        /// Builds one pin graphic. Its colour shows whether the site is receiving data, and its
        /// attributes carry the fields the tap handler reads back.
        /// </summary>
        public Graphic createGraphicSymbol(Site site)
        {
            string apiHostName = "http://static.arcgis.com/images/Symbols/Shapes/";
            if (site.receivingData)
            {
                apiHostName += "GreenPin1LargeB.png";
            }
            else apiHostName += "RedPin1LargeB.png";

            PictureMarkerSymbol symbol = new PictureMarkerSymbol(new
                    Uri(apiHostName));
            symbol.Height = 32;
            symbol.Width = 32;
            symbol.OffsetY = 11;
            symbol.CreateSwatchAsync(96);

            // The coordinates are converted from radians to degrees for the WGS84 point, the same
            // conversion the tap handler repeats.
            double longitudeDeg = site.longitude * (180.0 / Math.PI);
            double latitudeDeg = site.latitude * (180.0 / Math.PI);
            Graphic graph = new Graphic(new MapPoint(longitudeDeg,
                            latitudeDeg,
                            SpatialReferences.Wgs84),
                         symbol);
            // "processing" is stored but never read by the tap handler.
            graph.Attributes.Add("site", site.siteCode);
            graph.Attributes.Add("connected", site.receivingData);
            graph.Attributes.Add("processing", site.usedForNetworkProcessing);
            graph.Attributes.Add("rectype", site.receiverType);
            graph.Attributes.Add("recfirmware", site.receiverFirmwareVersion);
            graph.Attributes.Add("recserialnumber", site.receiverSerialNumber);
            graph.Attributes.Add("height", site.height);
            graph.Attributes.Add("longitude", site.longitude);
            graph.Attributes.Add("latitude", site.latitude);
            graph.Attributes.Add("antennaType", site.antennaType);
            graph.Attributes.Add("antennaSerialNumber", site.antennaSerialNumber);

            return graph;
        }

        /// <summary>
        /// Draws sites once right away, then re-queries every 60 s. Because the callback always
        /// returns true, the timer never stops.
        /// </summary>
        private void RunUpdateLoop()
        {
            GetSites();
            loopCount = 0;
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                loopCount++;
                // The "isActive" property must exist and hold a bool, or this cast throws on the
                // tick.
                isActive = (bool)Xamarin.Forms.Application.Current.Properties["isActive"];
                if (isActive)
                {
                    // With search text present, the refresh re-runs the search so the filtered
                    // view stays in place.
                    if (MySearchBar.Text == "" || MySearchBar.Text == null)
                    {
                        GetSites();
                    }
                    else
                    {
                        FindSites();
                    }
                }
                return true;
            });
        }

        /// <summary>
        /// Raised by the search bar. It runs the same filtered query the timer uses.
        /// </summary>
        private void Handle_Search(object sender, EventArgs e)
        {
            FindSites();
        }

        /// <summary>
        /// Sends the same request as GetSites, but hands the result to ShowFindResult for
        /// filtering.
        /// </summary>
        public void FindSites()
        {
            App.Login();
            var client = new RestClient(App.Address("https://rtkserver.example/SBC/API/"));
            var request = new RestRequest("sites", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("X-SBC-Auth", App.Token);

            client.ExecuteAsync<SiteResponse>(request, response =>
            {
                if (response.ResponseStatus == ResponseStatus.Completed)
                {
                    Console.WriteLine("print Response Content");
                    if (response.Data != null)
                    {
                        Device.BeginInvokeOnMainThread(() => ShowFindResult(response.Data));
                    }
                }
            });
        }

        /// <summary>
        /// Keeps sites on the configured host whose SRGI row has a SITE or PROVINSI containing the
        /// search text, ignoring case. For example, "jawa" matches the province "JAWA BARAT". Sites
        /// without an SRGI row can never match.
        /// </summary>
        public void ShowFindResult(SiteResponse siteResponse)
        {
            if (MyMapView != null)
            {
                bool found = false;
                // Results go into a new overlay, so the current pins stay visible if nothing
                // matches.
                GraphicsOverlay foundOverlay = new GraphicsOverlay();
                siteCount = 0;

                foreach (Site site in siteResponse.Sites)
                {
                    if (site.networkServerHostName.Equals(App.serverHostName))
                    {
                        SrgiSite srg = App.srgi.Find(x => x.SITE.Contains(site.siteCode.ToUpper()));
                        if (srg != null)
                        {
                            if (srg.SITE.ToLower().Contains(MySearchBar.Text.ToLower()) ||
                                srg.PROVINSI.ToLower().Contains(MySearchBar.Text.ToLower()) )
                            {
                                Graphic symbol = createGraphicSymbol(site);
                                foundOverlay.Graphics.Add(symbol);
                                found = true;
                            }
                        }
                    }
                }
                if (found)
                {
                    if (MyMapView.IsCalloutVisible)
                    {
                        MyMapView.DismissCallout();
                    }

                    // From here on, taps and ShowSites use this new overlay instance.
                    overlay = foundOverlay;
                    MyMapView.GraphicsOverlays.Clear();
                    MyMapView.GraphicsOverlays.Add(overlay);
                }
                else
                {
                    // The alert says the site was not found. Clearing the text makes the next
                    // timer tick call GetSites and show all sites again.
                    DisplayAlert("search", string.Format("Site : {0} tidak ditemukan", MySearchBar.Text), "Close");
                    MySearchBar.Text = "";
                }
            }
        }
    }
}
