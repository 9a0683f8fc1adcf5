/*
 * Gates access to a site behind a logon step. On load it reads the target URL (AALoc) and site
 * number (AASiteNum), rejects targets on another host, decides whether the target is an IIS
 * virtual directory or a main site, and finds the matching registry configuration. A client
 * address on the configured whitelist gets the AACOOK cookie and is redirected at once. Otherwise
 * btn_Logon_Click checks the posted user's group membership and then asks a TokenValidator at the
 * configured service URL before issuing the same cookie and redirect. Directory and IIS lookups
 * run under a registry-stored account, impersonated through LogonUserA and DuplicateToken and
 * undone after each lookup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Specialized;
using IxmeRix.WebLibraries;


namespace AuthAnvilWebLogon
{
    public partial class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// Logon type and provider values passed to LogonUserA in impersonateValidUser.
        /// </summary>
        public const int LOGON32_LOGON_INTERACTIVE = 2;
        public const int LOGON32_PROVIDER_DEFAULT = 0;

        /// <summary>
        /// Holds the client's REMOTE_ADDR, not a session identifier; it is matched against
        /// whitelist entries and written into the cookie and its hash.
        /// </summary>
        public string sessionID;
        
        /// <summary>
        /// Set together in Page_Load: isVirtualDir is true only when the first path segment of the
        /// target names a non-main IIS site, and isMainSite is then its opposite.
        /// </summary>
        public bool isMainSite;
        public bool isVirtualDir;
        /// <summary>
        /// Raw AALoc value; it must pass IsSameHostUrl before anything else uses it.
        /// </summary>
        public string redirectionURL;
        /// <summary>
        /// String form of AASiteNum, used in the registry path and in the main-site cookie path.
        /// </summary>
        public string siteNumber;
        /// <summary>
        /// First path segment after the host in redirectionURL, as produced by ParseURLforCookie.
        /// </summary>
        public string parsedURL;
        /// <summary>
        /// Cookie path value: "/" plus the segment for a virtual directory, or "/" + siteNumber +
        /// "/" for a main site.
        /// </summary>
        public string cookieURL;

        /// <summary>
        /// Error text copied from IISOperations.GetRootWebsites and shown on LogonError.aspx when
        /// btn_Logon_Click hits a NullReferenceException.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// Query parameters other than AALoc and AASiteNum, collected so they can be appended again
        /// to the final redirect.
        /// </summary>
        private NameValueCollection nvc_ExtraQueryStrings;

        /// <summary>
        /// Shared between impersonateValidUser and undoImpersonation, so each successful
        /// impersonation must be undone before the next one starts.
        /// </summary>
        private WindowsImpersonationContext impersonationContext;

        /// <summary>
        /// Returns nonzero on success and hands back the logon token through phToken.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern int LogonUserA(String lpszUserName,
            String lpszDomain,
            String lpszPassword,
            int dwLogonType,
            int dwLogonProvider,
            ref IntPtr phToken);
        /// <summary>
        /// Returns nonzero on success; the copy is what this page impersonates.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int DuplicateToken(IntPtr hToken,
            int impersonationLevel,
            ref IntPtr hNewToken);

        /// <summary>
        /// Drops any impersonation the thread already holds, so LogonUserA runs as the process
        /// identity.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool RevertToSelf();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Runs on every request, postbacks included, before btn_Logon_Click, so the fields that
        /// handler reads are rebuilt each time. A missing AALoc or AASiteNum makes ToString throw.
        /// The general catch then sends the user to LogonError.aspx.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            bool isWhiteListed = false;

            try
            {
                //fetch session id off of request
                sessionID = Request.ServerVariables["REMOTE_ADDR"];

                // fetch the site path from the URL query string
                redirectionURL = Request.QueryString["AALoc"].ToString();

                // The target must be an absolute http or https URL on this request's host;
                // otherwise the throw sends the user to the error page.
                if (!IsSameHostUrl(redirectionURL))
                {
                    throw new ArgumentException("Invalid redirection location");
                }

                siteNumber = Request.QueryString["AASiteNum"].ToString();

                // Must run before ParseRedirectionPath, which appends the collected parameters.
                GetAllQueryStrings();

                // parse out the virtual direcotry path
                parsedURL = ParseURLforCookie(redirectionURL);

                isVirtualDir = isVirtualDirectory(parsedURL);

                if (isVirtualDir == true)
                {
                    isMainSite = false;
                    cookieURL = @"/" + parsedURL;
                }
                else
                {
                    cookieURL = @"/" + siteNumber + @"/";
                    isMainSite = true;
                }

                //set the focus of the cursor to the UserName box
                txt_Username.Focus();

                // determine the specific registry key path for either
                // additional virtual directory or main site
                string registryPath = GetRegistryKeyPath(parsedURL, siteNumber);

                // Null when no configuration entry has exactly this key path, which skips the
                // whitelist check and leaves the logon form shown.
                AAlogonRegistryContainer theResults = GetRegistryKeys(registryPath);

                //if the theResults registry key values variable is not null
                //parse out the white list ips for sessionID match
                if (theResults != null)
                {
                    if (theResults.WhiteListedIPs != null)
                    {
                        // The GUID is mixed into the cookie hash; when it is null the whitelist
                        // bypass is not offered.
                        string theGuid = RegistryOperations.ReadGuid();

                        if (theGuid != null)
                        {
                            //if the white list ip's are not null, go to method 
                            //IsWhiteListedIP
                            isWhiteListed = IsWhiteListedIP(theResults.WhiteListedIPs);

                        // Response.Redirect with endResponse true ends the request by raising
                        // ThreadAbortException, which the first catch below swallows.
                        if (isWhiteListed == true)
                            {
                                // if a match us found for the session id. Create a cookie and return the
                                // proper redirection location for the AAServer site to be impersonated.
                            CreateCookie(theResults.SessionTimeOut,theGuid);
                            string redirLocation = ParseRedirectionPath(redirectionURL);
                            Response.Redirect(redirLocation, true);
                        }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //suppress the Thread Abort Exceptions that are raised when 
                //a session is direct from a web site to the side of the AAServer
                //using the AuthAnvilWebLogon site.
            }
            catch (Exception)
            {

                // Any other failure lands here, including a direct visit with no AALoc or
                // AASiteNum in the query string.
                Session["ErrorMessage"] = @"If you see this message when navigating directly to the AuthAnvil Web Logon site. The site is configured correctly";
                Response.Redirect("LogonError.aspx");
            }
        }

        /// <summary>
        /// Key comparison is case-insensitive, so "aaloc" is dropped as well. Example:
        /// "?AALoc=u&amp;AASiteNum=2&amp;ReturnTo=x" keeps only ReturnTo=x.
        /// </summary>
        private void GetAllQueryStrings()
        {
            nvc_ExtraQueryStrings = new NameValueCollection();

            NameValueCollection logonParams = Request.QueryString;

            foreach (string loc in logonParams)
            {
                if (loc.ToUpper() != "AALOC" && loc.ToUpper() != "AASITENUM")
                {
                    nvc_ExtraQueryStrings.Add(loc, logonParams[loc]);
                }
            }
        }

        public string ParseRedirectionPath(string redirLocation)
        {
            string redirectionPath = null;

            if (!redirLocation.Contains(@"?"))
            {
                char[] delimiterChars = { ':' };
                string[] parts = redirLocation.Split(delimiterChars);
                redirectionPath = parts[0] + ":" + parts[1] + ":" + parts[2];
            }
            else
            {
                redirectionPath = redirLocation;
            }

            if (nvc_ExtraQueryStrings.Count != 0)
            {
                foreach (string queryParam in nvc_ExtraQueryStrings)
                {
                    if (nvc_ExtraQueryStrings[queryParam] != "")
                    {
                        redirectionPath = redirectionPath + "&" + queryParam + @"=" + nvc_ExtraQueryStrings[queryParam].ToString();
                    }
                }
            }

            // Checked again because the appended parameters change the final string.
            if (!IsSameHostUrl(redirectionPath))
            {
                throw new ArgumentException("Invalid redirection location");
            }

            return redirectionPath;
        }

        private bool IsSameHostUrl(string url)
        {
            Uri target;
            return Uri.TryCreate(url, UriKind.Absolute, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// sessionTimeOut must be a whole number of minutes, or Convert.ToInt32 throws. The hash
        /// covers the client address, GUID, timeout and local time string in that order, so
        /// changing the order or the DateTime format changes every hash.
        /// </summary>
        public void CreateCookie(string sessionTimeOut,string theGuid)
        {
            DateTime curDate = DateTime.Now;
            int min = Convert.ToInt32(sessionTimeOut);
            TimeSpan mins = new TimeSpan(0, 0, min, 0);

            HttpCookie aaCook = new HttpCookie("AACOOK");

            // Stored as "TRUE" or "FALSE".
            aaCook.Values["IsMainSite"] = isMainSite.ToString().ToUpper();
            
            aaCook.Values["SessionID"] = sessionID.ToString();
            aaCook.Values["CokVal"] = cookieURL;
            aaCook.Values["Exp"] = sessionTimeOut.ToString();
            aaCook.Values["ExpTime"] = curDate.ToString();

            string sessionPreHash = sessionID + theGuid + sessionTimeOut.ToString() + curDate.ToString(); 
            string theCompleteHash = CreateHash(sessionPreHash);
            aaCook.Values["Hash"] = theCompleteHash;

            aaCook.HttpOnly = true;

            Response.Cookies.Add(aaCook);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5; the 16-byte digest becomes 32 uppercase hex characters.
        /// </summary>
        private string CreateHash(string textToHash)
        {
            byte[] encodedVals = Encoding.UTF8.GetBytes(textToHash);
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] encodedHash = md5.ComputeHash(encodedVals);

            return ToHexString(encodedHash);
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, for example 0x0A gives "0A" and 255 gives
        /// "FF".
        /// </summary>
        private string ToHexString(byte[] bytes)
        {
            string result = "";
            foreach (byte b in bytes)
                result += b.ToString("X2");
            return result;
        }

        public string ParseURLforCookie(string rawURLFromQueryString)
        {
            string parsedString = rawURLFromQueryString.Substring(8);
            char[] delimiterChars = { '/' };
            string[] words = parsedString.Split(delimiterChars);

            return words[1];
        }

        /// <summary>
        /// Builds the key from the parsedURL field, not from decodedQueryString. Example: siteNum
        /// "3" with a virtual directory "app" gives the Config key plus "\3\app", and a main site
        /// gives the Config key plus "\3". Each call repeats the impersonated IIS lookup in
        /// isVirtualDirectory.
        /// </summary>
        public string GetRegistryKeyPath(string decodedQueryString,string siteNum)
        {
            string registryKeyPath = null;
            string connector = null;

            string mainSite = @"HKEY_LOCAL_MACHINE\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config";

            connector = mainSite + @"\" + siteNum;

            if (isVirtualDirectory(parsedURL) == true)
            {
                registryKeyPath = connector + @"\" + parsedURL;
            }
            else
            {
                registryKeyPath = connector;
            }

            return registryKeyPath;
        }

        /// <summary>
        /// Impersonates the registry-stored account on the machine's domain, reads the IIS root
        /// websites, then undoes the impersonation. Returns true only when a site that is not a
        /// main site has a name equal to vdName, ignoring case. With no stored account, or a failed
        /// logon, the list stays empty and the result is false.
        /// </summary>
        public bool isVirtualDirectory(string vdName)
        {
            bool isDirectory = false;

            AALogonWebSiteContainer site;
            List<AALogonWebSiteContainer> webSites = new List<AALogonWebSiteContainer>();

            string virtUrl = vdName;

            string errorMessage;

            AAImpersonationContainer impUser = RegistryOperations.ReadImpUserRegKeys();

            if (impUser != null)
            {
                DomainUserGroups domGps = new DomainUserGroups();
                string domainName = domGps.GetMachineDomain();

                if (impersonateValidUser(impUser.UserName, domainName, impUser.DecUserPass))
                {
                    
                    IISOperations.GetRootWebsites(out webSites, out errorMessage);

                    // Kept in the field so the NullReferenceException handler in btn_Logon_Click
                    // can show it.
                    this.errorMessage = errorMessage;

                    undoImpersonation();
                }
            }
            if (webSites != null)
            {
                for (int z = 0; z < webSites.Count; z++)
                {
                    site = webSites[z];

                    if (site.IsMainSite == false)
                    {
                        if (site.SiteName.ToUpper() == vdName.ToUpper())
                        {
                            isDirectory = true;
                            return isDirectory;
                        }
                    }
                }
            }

            return isDirectory;
        }

        /// <summary>
        /// Relies on Page_Load having run earlier in the same postback to set parsedURL, siteNumber
        /// and redirectionURL. Checks run in order: configuration, user name longer than one
        /// character, non-empty password, group membership, GUID, then the token service. The first
        /// failure sets the error labels and stops.
        /// </summary>
        protected void btn_Logon_Click(object sender, EventArgs e)
        {
            string username = txt_Username.Text;
            string password = txt_Password.Text;
            // This local shadows the siteNumber field; the field is read through this.siteNumber
            // below.
            int siteNumber = 1;

            ArrayList adGroups;

            string registryPath = GetRegistryKeyPath(parsedURL, this.siteNumber);

            // reads the registry values for the specific registry path read from above
            AAlogonRegistryContainer theResults;
            try
            {
                theResults = GetRegistryKeys(registryPath);

                if (theResults != null)
                {
                    //check to make sure user name & password exist and are adequate

                    if (username.Length > 1)
                    {
                        if (password.Length > 0)
                        {
                            //get the groups & user membership information
                            string adWhiteList = theResults.AuthorizedGroups;

                            char[] groupDelimiter = { ';' };
                            // AuthorizedGroups is a ';'-separated list with no trimming, so spaces
                            // around names become part of them.
                            string[] adWhiteListGroups = adWhiteList.Split(groupDelimiter);

                            adGroups = GetUsersGroups(username);

                            if (IsUserMemberOfAuthorizedGroup(adWhiteListGroups, adGroups, username) == true)
                            {
                                string theGuid = RegistryOperations.ReadGuid();

                                if (theGuid != null)
                                {
                                    string activateSiteURL = null;
                                    activateSiteURL = theResults.ServiceURL;

                                    try
                                    {
                                        // A SiteID that does not parse falls back to site 1.
                                        siteNumber = Convert.ToInt32(theResults.SiteID);
                                    }
                                    catch
                                    {
                                        siteNumber = 1;
                                    }

                                    // When the primary service URL is reported missing, both the
                                    // URL and the site ID switch to the secondary ones.
                                    if (IxmeRix.WebLibraries.CheckUrlLib.DoesUrlExists(activateSiteURL) == false)
                                    {
                                        activateSiteURL = theResults.SecondaryServiceURL;
                                        try
                                        {
                                            siteNumber = Convert.ToInt32(theResults.SecondarySiteID);

                                        }
                                        catch
                                        {
                                            siteNumber = 1;
                                        }
                                    }

                                    TokenValidator tkValid = new TokenValidator(activateSiteURL);

                                    // Called with the AUTH_AD_ONLY_LOGON mode and the site number
                                    // chosen above; only a true result issues the cookie.
                                    if (tkValid.Authenticate(username, password, (int)TokenValidator.auth.AUTH_AD_ONLY_LOGON, siteNumber))
                                    {
                                        CreateCookie(theResults.SessionTimeOut, theGuid);

                                        string redirLocation = ParseRedirectionPath(redirectionURL);
                                        Response.Redirect(redirLocation);
                                    }
                                    else
                                    {
                                        lbl_ErrorTitle.Text = "Unable To Log On";
                                        lbl_ErrorText.Text = "Please check and re-enter your user name and passcode to try again";
                                    }
                                }
                                else
                                {
                                    lbl_ErrorTitle.Text = "Web Logon Agent Configuration Error";
                                    lbl_ErrorText.Text = "This error is most likely due an invalid configuration.Please rerun the configuration wizard";

                                }

                            }
                            else
                            {
                                lbl_ErrorTitle.Text = "Not Member Of Authorized Group";
                                lbl_ErrorText.Text = "Unable to verify your membership in an authorized group. Please consult with your administrator.";
                            }
                        }
                        else
                        {
                            lbl_ErrorTitle.Text = "Invalid Passcode Entered";
                            lbl_ErrorText.Text = "The passcode entered falls below minimum length requirements";
                        }
                    }
                    else
                    {
                        lbl_ErrorTitle.Text = "Invalid User Credentials";
                        lbl_ErrorText.Text = "This error is most due to an entry error in the username field";
                    }
                }
                else
                {
                    lbl_ErrorTitle.Text = "Web Logon Agent Configuration Error";
                    lbl_ErrorText.Text = "This error is most likely due an invalid configuration.Please rerun the configuration wizard";
                }
            }
            catch (NullReferenceException)
            {
                Session["ErrorMessage"] = errorMessage;
                Response.Redirect("LogonError.aspx");
            }
            catch (Exception)
            {
                // Any other failure, such as a service that cannot be called, is shown to the user.
                lbl_ErrorTitle.Text = "Unable To Log On";
                lbl_ErrorText.Text = "An error occurred while logging on. Please try again or consult with your administrator.";
            }
        }

        /// <summary>
        /// Compares the list of white listed ip's against the session's id.
        /// </summary>
        /// <param name="whiteListedIps"></param>
        /// <returns></returns>
        private bool IsWhiteListedIP(string whiteListedIps)
        {
            bool whiteListed = false;

            if (whiteListedIps.Length > 0)
            {
                char[] ipDelimiter = { ';' };
                string[] ipList = whiteListedIps.Split(ipDelimiter);

                foreach (string ip in ipList)
                {
                    if (sessionID.ToUpper() == ip.ToUpper())
                    {
                        whiteListed = true;
                        return whiteListed;
                    }
                }
            }

            return whiteListed;
        }

        /// <summary>
        /// Only the first configured entry is tested for "EVERYONE"; in any later position it is
        /// treated as an ordinary group name. A configured group is examined only when it also
        /// appears in adParsedUsersGroups. Its domain members are checked first, and its local
        /// machine members only when the domain lookup returns none. The typed user name must equal
        /// a member entry, ignoring case.
        /// </summary>
        private bool IsUserMemberOfAuthorizedGroup(string[] groupListArray, ArrayList adParsedUsersGroups, string userName)
        {
            DomainUserGroups domainUserGroups = new DomainUserGroups();
            StringCollection groupMembers;
            ArrayList memberInfo;
            string domainName = domainUserGroups.GetMachineDomain();

            bool isMember = false;

            if (groupListArray[0].ToUpper() == "EVERYONE")
            {
                isMember = true;
                return isMember;
            }

            foreach (string groupListEntry in groupListArray)
            {
                for (int z = 0; z < adParsedUsersGroups.Count; z++)
                {
                    if (groupListEntry.ToUpper() == adParsedUsersGroups[z].ToString().ToUpper())
                    {
                        // Clears the message the NullReferenceException handler in btn_Logon_Click
                        // would otherwise show.
                        errorMessage = "";

                        // Check if the group is a domain group
                        groupMembers = domainUserGroups.GetGroupMembers(domainName, groupListEntry);

                        if (groupMembers.Count == 0)
                        {
                            // check to see if the group is a local machine group
                            memberInfo = domainUserGroups.GetLocalGroupMembers(System.Environment.MachineName, groupListEntry);

                            for (int x = 0; x < memberInfo.Count; x++)
                            {
                                if (memberInfo[x].ToString().ToUpper() == userName.ToUpper())
                                {
                                    isMember = true;
                                    return isMember;
                                }
                            }
                        }
                        else
                        {
                            foreach (string memberEntry in groupMembers)
                            {
                                // if user is found return a true result

                                if (memberEntry.ToUpper() == userName.ToUpper())
                                {
                                    isMember = true;
                                    return isMember;
                                }
                            }
                        }
                    }
                }
            }
            return isMember;
        }

        /// <summary>
        /// Reads all configuration entries from the registry and returns
        /// the one whose key path matches the registryKeyPath variable,
        /// or null if none matches.
        /// </summary>
        /// <param name="registryKeyPath"></param>
        private AAlogonRegistryContainer GetRegistryKeys(string registryKeyPath)
        {
            bool entryFound = false;

            AAlogonRegistryContainer registryKeys = new AAlogonRegistryContainer();

            List<AAlogonRegistryContainer> registryKeyList;

            RegistryOperations.ReadALLAAConfigRegistryKeys(out registryKeyList);

            for (int z = 0; z < registryKeyList.Count; z++)
            {
                if (registryKeyList[z].RegistryKeyPath.ToUpper() == registryKeyPath.ToUpper())
                {
                    registryKeys = registryKeyList[z];
                    entryFound = true;
                    
                    break;
                }
            }

            if (!entryFound)
            {
                registryKeys = null;
            }
            
            return registryKeys;
        }
        
        /// <summary>
        /// Copies each entry as a string; a null list from GetADUserGroups gives an empty result.
        /// </summary>
        public ArrayList GetUsersGroups(string userName)
        {
            string readyGroupEntry = null;

            ArrayList theMemberGroups = new ArrayList();
            ArrayList unParsedGroups = GetADUserGroups(userName);

            if (unParsedGroups != null)
            {
                for (int z = 0; z < unParsedGroups.Count; z++)
                {
                    readyGroupEntry = unParsedGroups[z].ToString();

                    theMemberGroups.Add(readyGroupEntry);
                }
            }

            return theMemberGroups;
        }

        /// <summary>
        /// Impersonates the configured account and reads the list of
        /// domain security groups, falling back to the local groups.
        /// The returned group list is stored as an array list of
        /// group strings.
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public ArrayList GetADUserGroups(string userName)
        {
            // Lists group names from the domain while impersonating the registry-stored account,
            // and falls back to the local groups when the domain list is null. Without a stored
            // account, or when the logon fails, the list comes back empty. Any exception sends the
            // user to the error page with "Unable to impersonate".
            DomainUserGroups domainUserGroups = new DomainUserGroups();

            ArrayList arrayList = new ArrayList();

            string domainName = domainUserGroups.GetMachineDomain();

            try
            {
                AAImpersonationContainer impUser = RegistryOperations.ReadImpUserRegKeys();

                if (impUser != null)
                {
                    if (impersonateValidUser(impUser.UserName, domainName, impUser.DecUserPass))
                    {
                        arrayList = domainUserGroups.GetDomainSecurityGroupsList();

                        if (arrayList == null)
                        {
                            arrayList = domainUserGroups.getLocalGroups();
                        }

                        undoImpersonation();
                    }
                }
            }
            catch
            {
                Session["ErrorMessage"] = "Unable to impersonate";
                Response.Redirect("LogonError.aspx");
            }

            return arrayList;
        }

        /// <summary>
        /// Reverts any existing impersonation first, then logs on interactively. It duplicates the
        /// token at level 2 and impersonates the copy. Both raw handles are closed on success,
        /// while impersonationContext keeps the impersonation until undoImpersonation. On any
        /// failure it closes whichever handles were opened and returns false.
        /// </summary>
        private bool impersonateValidUser(string userName, string domain, string password)
        {
            WindowsIdentity tempWindowsIdentity;
            IntPtr token = IntPtr.Zero;
            IntPtr tokenDuplicate = IntPtr.Zero;


            if (RevertToSelf() == false)
            {
                return false;
            }
            else
            {
                if (LogonUserA(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token) != 0)
                {
                    if (DuplicateToken(token, 2, ref tokenDuplicate) != 0)
                    {
                        tempWindowsIdentity = new WindowsIdentity(tokenDuplicate);
                        impersonationContext = tempWindowsIdentity.Impersonate();
                        if (impersonationContext != null)
                        {
                            CloseHandle(token);
                            CloseHandle(tokenDuplicate);
                            return true;
                        }
                    }
                }
            }

            if (token != IntPtr.Zero)
            {
                CloseHandle(token);
            }

            if (tokenDuplicate != IntPtr.Zero)
            {
                CloseHandle(tokenDuplicate);
            }

            return false;
        }

        /// <summary>
        /// Valid only after a successful impersonateValidUser in the same request, because
        /// impersonationContext is set there.
        /// </summary>
        private void undoImpersonation()
        {
            impersonationContext.Undo();
        }

        
    }
}
