/*
 * Shows a grid page of site records and, before the page is built, makes two blocking HTTP
 * requests that fill shared state on App: a server host name and a list of SrgiSite entries parsed
 * from CSV. The page is its own binding context, so the grid binds to Sites and
 * PullToRefreshCommand, which both come from the repository. Tapping a data row finds the SrgiSite
 * entry whose SITE contains the row's site code and shows its position, receiver and antenna
 * details in an alert. A long press on a column groups the grid by that column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DevExpress.XamarinForms.DataGrid;
using Esri.ArcGISRuntime.Location;
using RestSharp;
using RestSharp.Authenticators;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace pelrevan
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteTable : ContentPage
    {
        public event EventHandler PullToRefresh;
        private int count = 0;

        private SitesRepository repository;

        public static readonly BindableProperty PullToRefreshProperty =
            BindableProperty.Create<SiteTable, ICommand>(o => o.PullToRefreshCommand, null, BindingMode.OneWay);
        public Command PullToRefreshCommand
        {
            get { return (Command)GetValue(PullToRefreshProperty); }
            set { SetValue(PullToRefreshProperty, value); }
        }

        public static readonly BindableProperty SitesProperty =
            BindableProperty.Create<SiteTable, System.Collections.ObjectModel.ObservableCollection<SiteRecord>>(o => o.Sites, null, BindingMode.OneWay);
        public System.Collections.ObjectModel.ObservableCollection<SiteRecord> Sites
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<SiteRecord>)GetValue(SitesProperty); }
            set { SetValue(SitesProperty, value); }
        }


        /// <summary>
        /// RefreshSites runs first so that the Sites collection read next is the updated one.
        /// Assigning it back through the bindable property updates the grid's binding, and clearing
        /// IsRefreshing then stops the pull-to-refresh indicator.
        /// </summary>
        void ExecutePullToRefreshCommand()
        {

            repository.RefreshSites();
            this.Sites = repository.Sites;
            sitetable.IsRefreshing = false;
        }


        public SiteTable()
        {
            Initializer.Init();
            DevExpress.XamarinForms.Core.Themes.ThemeManager.ThemeName = "Light";

            // Both fetches run synchronously before InitializeComponent, so building the page can
            // wait up to the 10-second timeout for each request. App.srgi must be filled here
            // because GetSiteInfo reads it on every tap.
            GetServerHostName();
            GetInacorsSRGI();

            InitializeComponent();

            App.currentPage = "SiteTable";

            // The XAML bindings to Sites and PullToRefreshCommand resolve against this page.
            BindingContext = this;

            repository = new TestSitesRepository();
            this.Sites = repository.Sites;


            // The command is created after Sites is first set, so the first refresh always
            // replaces an already bound collection.
            PullToRefreshCommand = new Command(ExecutePullToRefreshCommand);



        }

        private void GetServerHostName()
        {
            var client = new RestClient(App.Address("https://geodata.example/mobilecors/nrtkserverhostname.txt"));
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            // Content is stored without checking IsSuccessful, so a failed request can leave
            // App.serverHostName empty or null.
            App.serverHostName = response.Content;
        }

        private void GetInacorsSRGI()
        {
            var client = new RestClient(App.Address("https://geodata.example/mobilecors/inacorssrgi.csv"));
            client.Timeout = 10000;
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                // On failure App.srgi keeps whatever it held before, which may still be null.
                return;
            }
            String allData = response.Content;

            // Only the exact CRLF sequence splits lines; a body using bare LF stays as one line.
            String[] splitLine = allData.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            List<SrgiSite> siteList = new List<SrgiSite>();
            foreach (String dataLine in splitLine)
            {
                // Lines starting with "SITE" are skipped as headers, and empty lines are skipped
                // as well, which includes the trailing piece left after a final CRLF.
                if (!dataLine.StartsWith("SITE"))
                {
                    if (!dataLine.Equals(""))
                    {
                        SrgiSite site = new SrgiSite();
                        // Each kept line must have at least 15 comma-separated fields. A shorter
                        // line throws IndexOutOfRangeException, and the throw escapes the
                        // constructor.
                        String[] splitFields = dataLine.Split(',');
                        site.SITE = splitFields[0];
                        site.BD = splitFields[1];
                        site.BM = splitFields[2];
                        site.BS = splitFields[3];
                        site.BDD = splitFields[4];
                        site.BDRADIAN = splitFields[5];
                        site.LD = splitFields[6];
                        site.LM = splitFields[7];
                        site.LS = splitFields[8];
                        site.LKODE = splitFields[9];
                        site.LDD = splitFields[10];
                        site.LDRADIAN = splitFields[11];
                        // The invariant culture makes "12.345" parse as 12.345 on any device
                        // locale; a field that is not a number throws FormatException.
                        site.TINGGIELIPSOID = Convert.ToDouble(splitFields[12], CultureInfo.InvariantCulture);
                        site.PROVINSI = splitFields[13];
                        site.KOTA = splitFields[14];
                        siteList.Add(site);
                    }
                }
            }

            // The list is assigned only after every line has parsed, so a bad line leaves the
            // earlier App.srgi unchanged.
            App.srgi = siteList;

        }

        private void Grid_LongPressure(object sender, DataGridGestureEventArgs e)
        {
            Console.WriteLine("Long Pressure on Grid");
            // FieldName is null when the press is not on a column, and nothing is grouped in that
            // case. Each long press adds one more grouped column.
            if (e.FieldName != null)
            {
                sitetable.Columns.GetColumnByFieldName(e.FieldName).IsGrouped = true;
            }
        }

        private void Grid_Tap(object sender, DataGridGestureEventArgs e)
        {
            Console.WriteLine("Tap on Grid");

            // Only non-negative row handles are passed to GetItem and cast to SiteRecord.
            if(e.RowHandle >= 0)
            {
                SiteRecord rowData = (SiteRecord)sitetable.GetItem(e.RowHandle);
                DisplayAlert("SITE Info", this.GetSiteInfo(rowData), "Close");
            }

        }


        private String GetSiteInfo(SiteRecord rowData)
        {
            String siteCode = rowData.Sitecode;
            String status = rowData.Receiving;
            String recType = rowData.ReceiverType;
            String recSN = rowData.RecSerialNumber;
            String recFW = rowData.RecFirmware;
            String antType = rowData.AntennaType;
            String antSN = rowData.AntennaSerialNumber;

            // The match uses substring containment against the upper-cased code, and the first hit
            // in list order wins. For example, the code "abc" becomes "ABC", which would also
            // match a SITE of "XABC" if that entry comes first.
            SrgiSite curSite = App.srgi.Find(x => x.SITE.Contains(siteCode.ToUpper()));

            FormattedString formattedText = new FormattedString();

            // When no entry matches, no spans are added, so the alert body is an empty string.
            if (curSite != null)
            {

                

                formattedText.Spans.Add(new Span { Text = "Site : " + curSite.SITE + Environment.NewLine, FontAttributes = FontAttributes.Bold });
                formattedText.Spans.Add(new Span { Text = "Status : " + status + Environment.NewLine  });

                formattedText.Spans.Add(new Span { Text = "Position" + Environment.NewLine, FontAttributes = FontAttributes.Bold });
                formattedText.Spans.Add(new Span { Text = "SRGI : " + Environment.NewLine   });
                // The seconds, minutes and degrees come straight from the CSV text with no
                // conversion. The hemisphere letter is fixed to E here, while the next line takes
                // it from LKODE.
                formattedText.Spans.Add(new Span { Text = " Bujur : " + String.Format("{0}° {1}' {2}\" E", curSite.BD, curSite.BM, curSite.BS) + Environment.NewLine  });
                formattedText.Spans.Add(new Span { Text = " Lintang : " + String.Format("{0}° {1}' {2}\" {3}", curSite.LD, curSite.LM, curSite.LS, curSite.LKODE) + Environment.NewLine  });
                // With the "#,0.000" format, 1234.5 is shown as "1,234.500" using the current
                // culture's separators.
                formattedText.Spans.Add(new Span { Text = " Tinggi Elipsoid : " + String.Format("{0:#,0.000}", curSite.TINGGIELIPSOID) + " m" + Environment.NewLine  });
                formattedText.Spans.Add(new Span { Text = " Propinsi : " + curSite.PROVINSI + Environment.NewLine  });
                formattedText.Spans.Add(new Span { Text = " Kota : " + curSite.KOTA + Environment.NewLine  });

                formattedText.Spans.Add(new Span { Text = "Receiver " + Environment.NewLine, FontAttributes = FontAttributes.Bold });
                formattedText.Spans.Add(new Span { Text = "  Type :" + recType + Environment.NewLine   });
                formattedText.Spans.Add(new Span { Text = "  Serial Number : " + recSN + Environment.NewLine   });
                formattedText.Spans.Add(new Span { Text = "Firmware : " + recFW + Environment.NewLine   });

                formattedText.Spans.Add(new Span { Text = "Antenna" + Environment.NewLine, FontAttributes = FontAttributes.Bold });
                formattedText.Spans.Add(new Span { Text = "  Type : " + antType + Environment.NewLine   });
                formattedText.Spans.Add(new Span { Text = "  Serial Number : " + antSN + Environment.NewLine   });

            }

            // ToString joins the span texts into one plain string for DisplayAlert, so the bold
            // attributes set above are not carried into the alert.
            return formattedText.ToString();
        }


    }
}
