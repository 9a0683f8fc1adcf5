<%@ WebService Language="C#" Class="TokenService.TokenValidator" %>
// STAND-IN for the strong-authentication web service that a protected directory's ServiceUrl names
// (sign-in services are not rebuilt). Authenticate accepts a passcode when App_Data/passcodes.txt
// holds it for that user at that site ID, and refuses otherwise. start.sh serves it beside the web
// logon site as the application /TokenValidator.
using System;
using System.IO;
using System.Web.Hosting;
using System.Web.Services;

namespace TokenService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class TokenValidator : WebService
    {
        [WebMethod]
        public bool Authenticate(string username, string passcode, int authType, int siteID)
        {
            foreach (string line in File.ReadAllLines(HostingEnvironment.MapPath("~/App_Data/passcodes.txt")))
            {
                string[] entry = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (entry.Length == 3 && !line.StartsWith("#") && entry[0] == siteID.ToString()
                    && string.Equals(entry[1], username, StringComparison.OrdinalIgnoreCase) && entry[2] == passcode)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
