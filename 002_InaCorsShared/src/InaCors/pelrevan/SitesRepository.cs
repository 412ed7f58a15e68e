/*
 * Holds an observable list of SiteRecord that RefreshSites fills. TestSitesRepository refreshes
 * once when it is built. It calls App.Login, requests "sites" with App.Token in the X-SBC-Auth
 * header, keeps only sites whose networkServerHostName equals App.serverHostName, and turns each
 * into a SiteRecord with province and city taken from App.srgi.
 */
using System.Collections.ObjectModel;

using RestSharp;

using Xamarin.Forms;

namespace pelrevan
{
    public abstract class SitesRepository
    {
        public ObservableCollection<SiteRecord> Sites { get; protected set; } = new ObservableCollection<SiteRecord>();

        public abstract void RefreshSites();
    }

    // The SBC API's sites of this network server.
    public class TestSitesRepository : SitesRepository
    {
        public TestSitesRepository()
        {
            RefreshSites();
        }

        public override void RefreshSites()
        {
            // App.Token is read for the header only after this call.
            App.Login();
            var client = new RestClient(App.Address("https://rtkserver.example/SBC/API/"));
            var request = new RestRequest("sites", Method.GET);
            request.AddHeader("Content-Type", "application/json");
            request.AddHeader("X-SBC-Auth", App.Token);
            // Execute returns a response object instead of throwing, so a failure shows up in
            // IsSuccessful and Data.
            IRestResponse<SiteResponse> response = client.Execute<SiteResponse>(request);

            var sites = new ObservableCollection<SiteRecord>();
            if (response.IsSuccessful && response.Data != null)
            {
                foreach (Site site in response.Data.Sites)
                {
                    // Equals is an exact, case-sensitive comparison.
                    if (site.networkServerHostName.Equals(App.serverHostName))
                    {
                        sites.Add(CreateRecord(site));
                    }
                }
                // Replaces the collection rather than its items. On a failed or empty response,
                // Sites keeps its earlier value.
                Sites = sites;
            }
        }

        public static SiteRecord CreateRecord(Site site)
        {
            // Takes the first SRGI entry whose SITE contains the upper-cased code, so "abcd"
            // matches a SITE holding "ABCD". With no match, Provinsi and Kota are empty.
            SrgiSite srgi = App.srgi.Find(x => x.SITE.Contains(site.siteCode.ToUpper()));
            return new SiteRecord
            {
                Sitecode = site.siteCode,
                Provinsi = srgi?.PROVINSI ?? "",
                Kota = srgi?.KOTA ?? "",
                Receiving = site.receivingData ? "Connected" : "Disconnected",
                ReceiverType = site.receiverType,
                RecSerialNumber = site.receiverSerialNumber,
                RecFirmware = site.receiverFirmwareVersion,
                AntennaType = site.antennaType,
                AntennaSerialNumber = site.antennaSerialNumber,
                IconInfo = ImageSource.FromFile("info.png")
            };
        }
    }
}
