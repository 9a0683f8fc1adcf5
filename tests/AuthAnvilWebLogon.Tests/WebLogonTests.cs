/*
 * Checks the running web logon site through Browser against the keys WebLogonHost writes, and
 * calls some of the site's classes directly. Logon builds the logon page address for site 1, and
 * Credentials builds the fields for a logon post. The tests cover the error pages, refusing a
 * location on another host, the cookie for a white-listed address, the form's error messages, the
 * Everyone group, fallback to a secondary service, a failing service call, how saved lists are
 * normalised, IIS site indexes, domain names and TokenValidator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web;
using Xunit;

namespace AuthAnvilWebLogon.Tests
{
    /// <summary>
    /// One host is shared by every test here: it starts before the first test and stops after the
    /// last.
    /// </summary>
    public class WebLogonTests : IClassFixture<WebLogonHost>
    {
        private const string SiteLocation = "http://127.0.0.1:18080/default.aspx?page=1";
        private const string DirectoryLocation = "http://127.0.0.1:18080/reports/view.aspx?id=4";

        private static string Logon(string location)
        {
            // AALoc is not encoded, so the location keeps its own "?page=1", and "&x=1" reaches
            // the logon page as a separate parameter; the expected redirect is then SiteLocation
            // followed by "&x=1".
            return WebLogonHost.Base + "AALogonLocalHostDefault.aspx?AALoc=" + location + "&AASiteNum=1&x=1";
        }

        private static Dictionary<string, string> Credentials(string user, string passcode)
        {
            // btn_Logon is sent with its caption so the post names the button that was pressed.
            return new Dictionary<string, string> { { "txt_Username", user }, { "txt_Password", passcode }, { "btn_Logon", "Log On" } };
        }

        [Fact]
        public void ErrorPagesShowTheirText()
        {
            Assert.Equal("UnknownError", new Browser().Get(WebLogonHost.Base + "LogonError.aspx").Label("Label1"));
            Assert.Equal("Web Logon Agent Configuration Error", new Browser().Get(WebLogonHost.Base + "AALogonConfigurationError.aspx").Label("Label1"));
        }

        [Fact]
        public void AnotherHostIsRefused()
        {
            Browser browser = new Browser().Get(Logon("http://other.example/default.aspx?page=1"));
            // A location on other.example gets a relative redirect to the error page instead of
            // the form.
            Assert.Equal("/LogonError.aspx", browser.Location);
            Assert.StartsWith("If you see this message", browser.Follow().Label("Label1"));
        }

        [Fact]
        public void WhiteListedAddressGetsCookieAndRedirectOthersTheForm()
        {
            Browser listed = new Browser("127.0.0.2").Get(Logon(SiteLocation));
            Assert.Equal(HttpStatusCode.Found, listed.Status);
            Assert.Equal(SiteLocation + "&x=1", listed.Location);
            Cookie cookie = listed.Cookie("AACOOK");
            Assert.NotNull(cookie);
            var values = HttpUtility.ParseQueryString(cookie.Value);
            Assert.Equal("TRUE", values["IsMainSite"]);
            // SessionID holds the client address, CokVal holds the site path "/1/", and Exp is
            // "20", taken from SessionTimeout; Hash is 32 uppercase hex digits.
            Assert.Equal("127.0.0.2", values["SessionID"]);
            Assert.Equal("/1/", values["CokVal"]);
            Assert.Equal("20", values["Exp"]);
            Assert.NotEmpty(values["ExpTime"]);
            Assert.Matches("^[0-9A-F]{32}$", values["Hash"]);

            Browser other = new Browser().Get(Logon(SiteLocation));
            Assert.Equal(HttpStatusCode.OK, other.Status);
            Assert.Contains("name=\"txt_Username\"", other.Body);
            Assert.Null(other.Cookie("AACOOK"));
        }

        [Fact]
        public void LogonFormMessagesAndSuccess()
        {
            var browser = new Browser();
            // Each Submit posts back the page returned by the previous one. The cases give, in
            // turn, user "r" an invalid user, root with an empty passcode an invalid passcode,
            // alice a user outside Administrators, and root with 999999 a logon failure.
            browser.Get(Logon(SiteLocation)).Submit(Credentials("r", "111111"));
            Assert.Equal("Invalid User Credentials", browser.Label("lbl_ErrorTitle"));
            browser.Submit(Credentials("root", ""));
            Assert.Equal("Invalid Passcode Entered", browser.Label("lbl_ErrorTitle"));
            browser.Submit(Credentials("alice", "333333"));
            Assert.Equal("Not Member Of Authorized Group", browser.Label("lbl_ErrorTitle"));
            browser.Submit(Credentials("root", "999999"));
            Assert.Equal("Unable To Log On", browser.Label("lbl_ErrorTitle"));

            // The same browser, after four failures, logs on with root and 111111 and is
            // redirected with the site 1 cookie.
            browser.Submit(Credentials("root", "111111"));
            Assert.Equal(HttpStatusCode.Found, browser.Status);
            Assert.Equal(SiteLocation + "&x=1", browser.Location);
            Assert.Equal("/1/", HttpUtility.ParseQueryString(browser.Cookie("AACOOK").Value)["CokVal"]);
        }

        [Fact]
        public void EveryoneAdmitsAnyUserWithTheRightPasscode()
        {
            var browser = new Browser();
            // Site 2 authorises Everyone, so alice, who is refused on site 1, is admitted here;
            // without "&x=1" the redirect is exactly SiteLocation.
            browser.Get(WebLogonHost.Base + "AALogonLocalHostDefault.aspx?AALoc=" + SiteLocation + "&AASiteNum=2").Submit(Credentials("alice", "333333"));
            Assert.Equal(SiteLocation, browser.Location);
        }

        [Fact]
        public void SecondaryServiceAndSiteWhenThePrimaryDoesNotAnswer()
        {
            var browser = new Browser();
            // The reports key's primary service points at port 1. Here 111111 fails and 222222
            // succeeds, and the cookie then marks IsMainSite FALSE with CokVal "/reports".
            browser.Get(Logon(DirectoryLocation)).Submit(Credentials("root", "111111"));
            Assert.Equal("Unable To Log On", browser.Label("lbl_ErrorTitle"));

            browser.Submit(Credentials("root", "222222"));
            Assert.Equal(DirectoryLocation + "&x=1", browser.Location);
            var values = HttpUtility.ParseQueryString(browser.Cookie("AACOOK").Value);
            Assert.Equal("FALSE", values["IsMainSite"]);
            Assert.Equal("/reports", values["CokVal"]);
        }

        [Fact]
        public void AFailingServiceCallIsShown()
        {
            var browser = new Browser();
            // The images key has the same primary service but no secondary, so the failure shows
            // on the form with its error text.
            browser.Get(Logon("http://127.0.0.1:18080/images/a.png")).Submit(Credentials("root", "111111"));
            Assert.Equal("Unable To Log On", browser.Label("lbl_ErrorTitle"));
            Assert.StartsWith("An error occurred while logging on", browser.Label("lbl_ErrorText"));
        }

        [Fact]
        public void ListsWithoutTrailingSemicolonOrWithEmptyPiecesAreSaved()
        {
            RegistryOperations.CreateWebSiteRegistryKeys(new AAlogonRegistryContainer
            {
                RegistryKeyPath = GlobalConstants.HKLM_FULLYQUALIFIED_CONFIGPATH + @"\9",
                ServiceURL = WebLogonHost.TokenService,
                SessionTimeOut = "20",
                WhiteListedIPs = "127.0.0.3;;127.0.0.4",
                AuthorizedGroups = "Administrators;x;Everyone",
            });

            List<AAlogonRegistryContainer> read;
            RegistryOperations.ReadALLAAConfigRegistryKeys(out read);
            AAlogonRegistryContainer written = read.Single(r => r.RegistryKeyPath.EndsWith(@"\9"));
            Assert.Equal("127.0.0.3;127.0.0.4;", written.WhiteListedIPs);
            Assert.Equal("Administrators;Everyone;", written.AuthorizedGroups);
        }

        [Fact]
        public void SiteIndexesAreListPositionsOnEveryListing()
        {
            List<AALogonWebSiteContainer> sites;
            string error;
            // The listing is run twice, and the second result must still number sites 0, 1, 2 and
            // so on by list position.
            IISOperations.GetRootWebsites(out sites, out error);
            IISOperations.GetRootWebsites(out sites, out error);
            Assert.Equal(Enumerable.Range(0, sites.Count), sites.Select(s => s.WebSiteIndex));
        }

        [Fact]
        public void DomainNamesKeepEveryComponent()
        {
            // The private instance method is reached through reflection; every DC component must
            // be kept and joined with dots.
            MethodInfo create = typeof(DomainUserGroups).GetMethod("CreateValidDomainName", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal("corp.example.com", create.Invoke(new DomainUserGroups(), new object[] { "LDAP://DC=corp,DC=example,DC=com" }));
        }

        [Fact]
        public void TokenValidatorChecksThePasscodeWithTheService()
        {
            // For site 1 with AD-only logon, the service accepts root with 111111 and refuses
            // 222222.
            Assert.True(new TokenValidator(WebLogonHost.TokenService).Authenticate("root", "111111", (int)TokenValidator.auth.AUTH_AD_ONLY_LOGON, 1));
            Assert.False(new TokenValidator(WebLogonHost.TokenService).Authenticate("root", "222222", (int)TokenValidator.auth.AUTH_AD_ONLY_LOGON, 1));
        }
    }
}
