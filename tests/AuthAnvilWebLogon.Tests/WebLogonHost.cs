/*
 * Starts the web logon site for the tests and plays a browser against it. WebLogonHost is used as
 * a class fixture. It points the run folder, the registry and the IIS configuration at a fresh
 * temp path through environment variables, writes four site keys, then runs start.sh weblogon and
 * fails unless the script exits with 0; Dispose runs start.sh weblogon stop. Browser keeps one
 * cookie jar and one source address across requests. It records the status, Location, body and URL
 * of the last response, so a test can chain Get, Submit and Follow on the page it last received.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuthAnvilWebLogon.Tests
{
    /// <summary>
    /// Seeds a registry in a temp run folder as the wizard writes it, then serves the site with the
    /// README's start command (nginx, fastcgi-mono-server4, the token service stand-in) on its own ports.
    /// </summary>
    public sealed class WebLogonHost : IDisposable
    {
        public const int Port = 18080;
        public static readonly string Base = "http://127.0.0.1:" + Port + "/";
        public static readonly string TokenService = Base + "TokenValidator/TokenValidator.asmx";
        /// <summary>
        /// Five folders up from the test binaries is taken as the repository root, which holds
        /// start.sh and the stubs.
        /// </summary>
        private static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        private readonly string run = Path.Combine(Path.GetTempPath(), "aa-weblogon-tests-" + Guid.NewGuid().ToString("N"));

        public WebLogonHost()
        {
            // These are set before any registry write below and before start.sh runs; the script's
            // process inherits this environment, so both sides use the same run folder and ports.
            Environment.SetEnvironmentVariable("AA_RUN", run);
            Environment.SetEnvironmentVariable("AA_WEB_PORT", Port.ToString());
            Environment.SetEnvironmentVariable("AA_FASTCGI_PORT", "19000");
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(run, "registry"));
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", Path.Combine(run, "iis/applicationHost.config"));
            // The site root, white-listing 127.0.0.2, for members of Administrators.
            Protect(@"1", "127.0.0.2;", "Administrators;", TokenService, "1", "", "");
            // A virtual directory whose primary service does not answer.
            Protect(@"1\reports", "", "Administrators;", "http://127.0.0.1:1/TokenValidator/TokenValidator.asmx", "1", TokenService, "2");
            // A virtual directory whose primary service does not answer and that has no secondary.
            Protect(@"1\images", "", "Administrators;", "http://127.0.0.1:1/TokenValidator/TokenValidator.asmx", "1", "", "");
            // Another site open to everyone.
            Protect(@"2", "", "Everyone;", TokenService, "1", "", "");
            // The keys are written before the server starts, so it starts with all four sites
            // already configured.
            Start("weblogon");
        }

        public void Dispose()
        {
            // Stops the same service with the same environment that the constructor used.
            Start("weblogon", "stop");
        }

        /// <summary>
        /// The key path is relative to the Config key: for example, "1\reports" becomes
        /// ...\Config\1\reports. Each list is stored as a one-element multi-string with entries
        /// ending in ';', as in "Administrators;". An empty string means no white list or no
        /// secondary service.
        /// </summary>
        private static void Protect(string key, string addresses, string groups, string serviceUrl, string siteId, string secondaryUrl, string secondarySiteId)
        {
            using (RegistryKey site = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + key))
            {
                site.SetValue("AuthorizedGroups", new[] { groups }, RegistryValueKind.MultiString);
                site.SetValue("ServiceUrl", serviceUrl);
                site.SetValue("SecondaryServiceUrl", secondaryUrl);
                site.SetValue("SiteID", siteId);
                site.SetValue("SecondarySiteID", secondarySiteId);
                site.SetValue("SessionTimeout", "20");
                site.SetValue("WhiteListedIps", new[] { addresses }, RegistryValueKind.MultiString);
                // Flushes so the values reach the registry folder on disk; the server processes
                // read that folder separately, not through this process.
                site.Flush();
            }
        }

        private static void Start(params string[] arguments)
        {
            // Arguments are joined with plain spaces and no quoting, so no argument may contain a
            // space.
            var start = new ProcessStartInfo("bash", Path.Combine(RepositoryRoot, "start.sh") + " " + string.Join(" ", arguments)) { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                // A non-zero exit from start.sh fails the fixture, and with it every test in the
                // class.
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    /// <summary>
    /// One browser: its cookies, the address it connects from, and the last page it got.
    /// </summary>
    public sealed class Browser
    {
        /// <summary>
        /// One container for every request, so an AACOOK set by one response is sent with the next
        /// request.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// The local address every connection is bound to, which the server sees as the client
        /// address.
        /// </summary>
        private readonly IPAddress from;

        public Browser(string fromAddress = "127.0.0.1")
        {
            from = IPAddress.Parse(fromAddress);
        }

        public HttpStatusCode Status { get; private set; }
        public string Location { get; private set; }
        public string Body { get; private set; }
        public string Url { get; private set; }

        public Browser Get(string url)
        {
            return Send(url, null);
        }

        /// <summary>
        /// Posts the last page's form back with the hidden fields it holds and the given fields.
        /// </summary>
        public Browser Submit(IDictionary<string, string> fields)
        {
            var form = new StringBuilder();
            // The pattern only matches hidden inputs written with the attributes in the order
            // type, name, id, value. Each value is HTML-decoded and then URL-encoded; for example,
            // "a&amp;b" is sent as "a%26b".
            foreach (Match hidden in Regex.Matches(Body, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
            {
                form.Append(hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value)) + "&");
            }
            foreach (KeyValuePair<string, string> field in fields)
            {
                // The caller's fields come after the hidden ones, and their names are not encoded.
                form.Append(field.Key + "=" + HttpUtility.UrlEncode(field.Value) + "&");
            }
            // The form action is HTML-decoded and resolved against the last requested URL, so a
            // relative action such as "./x.aspx?a=1&amp;b=2" posts to the right page.
            string action = HttpUtility.HtmlDecode(Regex.Match(Body, "<form method=\"post\" action=\"([^\"]+)\"").Groups[1].Value);
            return Send(new Uri(new Uri(Url), action).ToString(), form.ToString());
        }

        /// <summary>
        /// Follows a redirect on this site.
        /// </summary>
        public Browser Follow()
        {
            // Location may be relative, as with "/LogonError.aspx", so it is resolved against the
            // URL of the last request.
            return Get(new Uri(new Uri(Url), Location).ToString());
        }

        public string Label(string id)
        {
            // If no span with that id exists, the failed match gives an empty group, so the result
            // is "" and no exception is thrown.
            return HttpUtility.HtmlDecode(Regex.Match(Body, "<span id=\"" + id + "\">([^<]*)</span>").Groups[1].Value);
        }

        public Cookie Cookie(string name)
        {
            // Cookies are looked up for the site root, so only cookies whose path covers "/" are
            // returned.
            return cookies.GetCookies(new Uri(WebLogonHost.Base))[name];
        }

        private Browser Send(string url, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Redirects are not followed, so tests can see the 302 status and its Location header.
            request.AllowAutoRedirect = false;
            request.KeepAlive = false;
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            // With keep-alive off, each request opens a new connection, and the delegate binds it
            // to the chosen address on any free port.
            request.ServicePoint.BindIPEndPointDelegate = (point, remote, retries) => new IPEndPoint(from, 0);
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(form);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Url is the address that was requested, which Submit and Follow use as the base
                // for resolving.
                Url = url;
                Status = response.StatusCode;
                Location = response.Headers["Location"];
                Body = reader.ReadToEnd();
            }
            return this;
        }
    }
}
