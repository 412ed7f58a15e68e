/*
 * The application root. It creates the menu-and-detail main page, shares state through static
 * fields, logs in to the SBC API, and records in Properties whether the app is active across
 * start, sleep and resume.
 */
using System;
using System.Collections.Generic;

using RestSharp;

using Xamarin.Forms;

namespace pelrevan
{
    public partial class App : Application
    {
        public static string currentPage;
        public static List<SrgiSite> srgi = new List<SrgiSite>();
        public static string serverHostName;
        public static string Token;

        public App()
        {
            MainPage = new MainPageCS();
        }

        // INACORS_SERVER (e.g. http://127.0.0.1:5099), when set, takes the place of each address's scheme and host.
        public static string Address(string address)
        {
            string server = Environment.GetEnvironmentVariable("INACORS_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return address;
            }
            return server.TrimEnd('/') + new Uri(address).PathAndQuery;
        }

        public static void Login()
        {
            var client = new RestClient(Address("https://rtkserver.example/SBC/API/"));
            var request = new RestRequest("login", Method.POST);
            request.AddJsonBody(new
            {
                username = Environment.GetEnvironmentVariable("INACORS_USER"),
                password = Environment.GetEnvironmentVariable("INACORS_PASSWORD")
            });
            IRestResponse<LoginResponse> response = client.Execute<LoginResponse>(request);
            // A failed login leaves Token null, as does a response without success.
            Token = response.IsSuccessful ? response.Data.token : null;
        }

        protected override void OnStart()
        {
            Properties["isActive"] = true;
        }

        protected override void OnSleep()
        {
            Properties["isActive"] = false;
        }

        protected override void OnResume()
        {
            Properties["isActive"] = true;
        }
    }
}
