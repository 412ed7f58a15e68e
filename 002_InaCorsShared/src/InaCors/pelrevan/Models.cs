/*
 * Plain data classes with no behaviour: a site's SRGI position from CSV, a site and the site list
 * returned by the SBC API, the login reply holding the token, and the display row of the site
 * list. Other code fills and reads them.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace pelrevan
{
    // One row of inacorssrgi.csv: the site's SRGI position.
    public class SrgiSite
    {
        public string SITE { get; set; }
        public string BD { get; set; }
        public string BM { get; set; }
        public string BS { get; set; }
        public string BDD { get; set; }
        public string BDRADIAN { get; set; }
        public string LD { get; set; }
        public string LM { get; set; }
        public string LS { get; set; }
        public string LKODE { get; set; }
        public string LDD { get; set; }
        public string LDRADIAN { get; set; }
        /// <summary>
        /// The only numeric field of an SRGI row; every other column is kept as text, so readers
        /// parse those themselves.
        /// </summary>
        public double TINGGIELIPSOID { get; set; }
        public string PROVINSI { get; set; }
        public string KOTA { get; set; }
    }

    // One site of the SBC API's sites (longitude and latitude in radians).
    public class Site
    {
        public string siteCode { get; set; }
        public string networkServerHostName { get; set; }
        public bool receivingData { get; set; }
        public bool usedForNetworkProcessing { get; set; }
        public string receiverType { get; set; }
        public string receiverFirmwareVersion { get; set; }
        public string receiverSerialNumber { get; set; }
        public double height { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public string antennaType { get; set; }
        public string antennaSerialNumber { get; set; }
    }

    public class SiteResponse
    {
        /// <summary>
        /// The list of sites of one API reply.
        /// </summary>
        public List<Site> Sites { get; set; }
    }

    public class LoginResponse
    {
        /// <summary>
        /// The value App.Login stores in App.Token.
        /// </summary>
        public string token { get; set; }
    }

    // A row of the site list.
    public class SiteRecord
    {
        public string Sitecode { get; set; }
        public string Provinsi { get; set; }
        public string Kota { get; set; }
        /// <summary>
        /// Text, unlike the bool receivingData of Site, so the row shows whatever wording the
        /// filler chooses.
        /// </summary>
        public string Receiving { get; set; }
        public string ReceiverType { get; set; }
        public string RecSerialNumber { get; set; }
        public string RecFirmware { get; set; }
        public string AntennaType { get; set; }
        public string AntennaSerialNumber { get; set; }
        /// <summary>
        /// The image shown in the row's info column.
        /// </summary>
        public ImageSource IconInfo { get; set; }
    }
}
