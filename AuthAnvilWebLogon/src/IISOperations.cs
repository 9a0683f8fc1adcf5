/*
 * Builds a flat list of IIS sites, their applications and their virtual directories, each wrapped
 * in an AALogonWebSiteContainer marked unprotected. GetRootWebsites resets the shared static list
 * and counter, then adds each site and calls AddSiteApplicationsToList. That method adds each
 * non-root application and calls AddVirtualDirsToList for every application. The list therefore
 * runs site, its applications and directories, next site. The helpers append to the static list,
 * so they only work after GetRootWebsites has created it.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Web.Administration;
using IxmeRix.Tools.IIS7;

namespace AuthAnvilWebLogon
{
    class IISOperations
    {
        /// <summary>
        /// Rebuilt by each GetRootWebsites call and handed out as is, so callers receive this same
        /// instance.
        /// </summary>
        static public List<AALogonWebSiteContainer> webSiteList;

        static public int webSiteIndex;

        static public void GetRootWebsites(out List<AALogonWebSiteContainer> webSites, out string error)
        {
            // GetSiteList's out value on the next line replaces this before it can be returned.
            error = "none";

            webSiteList = new List<AALogonWebSiteContainer>();
            // Counted from 0 on each call, so each entry's index is its list position.
            webSiteIndex = 0;

            AALogonWebSiteContainer rootSite = null;

            // Called outside the try, so an exception from the site read reaches the caller and
            // webSites is not set to null.
            System.Collections.ArrayList siteList = IIS7_Operations.GetSiteList(out error);

            try
            {
                foreach (SiteInfo site in siteList)
                {

                    rootSite = new AALogonWebSiteContainer();
                    rootSite.SiteID = site.SiteID.ToString();
                    rootSite.SiteName = site.SiteName;
                    rootSite.SiteFullURL = site.SiteName;
                    // Paths begin with the 19-character "HKEY_Local_Machine\" prefix that the
                    // registry writer and deleter cut off; site 3 gives ...\Config\3.
                    rootSite.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + site.SiteID.ToString();
                    rootSite.IsProtectedSite = false;
                    rootSite.IsMainSite = true;
                    rootSite.IsApplication = false;
                    rootSite.IsVirtualDirectory = false;
                    rootSite.FriendlyDisplayName = site.SiteName;
                    rootSite.WebSiteIndex = webSiteIndex;
                    webSiteIndex = webSiteIndex + 1;
                    webSiteList.Add(rootSite);

                    // Add Site Applications ---------------------
                    AddSiteApplicationsToList(site.SiteName,site.SiteID.ToString());

                }

                webSites = webSiteList;
            }
            catch (Exception e)
            {
                // Any exception from the application or directory reads also lands here,
                // discarding entries already built.
                webSites = null;
                // A failed site read already left its own message; otherwise this one is handed out.
                if (error == null)
                {
                    error = e.Message;
                }
            }
        }

        static private void AddSiteApplicationsToList(string siteName,string siteID)
        {
            AALogonWebSiteContainer site = null;

            System.Collections.ArrayList applicationList = IIS7_Operations.GetApplicationList(siteName);

            foreach (SiteApplicationInfo appl in applicationList)
            {
                // The root application "/" gets no entry of its own, but its virtual directories
                // are still read below.
                if (appl.ApplicationPath != "/")
                {
                    site = new AALogonWebSiteContainer();
                    // Takes the application's own index, not the parent site's ID; the parent ID
                    // only enters the key path.
                    site.SiteID = appl.ApplicationIndex.ToString();
                    site.SiteFullURL = siteName + appl.ApplicationPath;

                    // Substring(1) drops the leading '/', so site 1 with application "/app" gets
                    // the key ...\Config\1\app.
                    site.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + siteID + @"\" + appl.ApplicationPath.Substring(1);

                    site.SiteName = appl.ApplicationPath.Substring(1);
                    site.IsProtectedSite = false;
                    site.IsMainSite = false;
                    site.IsVirtualDirectory = false;
                    site.IsApplication = true;
                    site.FriendlyDisplayName = @"localhost/" + siteName + "/" + appl.ApplicationPath.Substring(1);
                    site.WebSiteIndex = webSiteIndex;
                    webSiteIndex = webSiteIndex + 1;
                    webSiteList.Add(site);
                }

                // Runs for every application, the root one included.
                AddVirtualDirsToList(siteID, siteName,appl.ApplicationPath);
            }
        }

        static private void AddVirtualDirsToList(string siteID, string siteName, string applicationPath)
        {
            AALogonWebSiteContainer site = null;

            // Directories are listed per application, so each directory appears once under the
            // application that holds it.
            System.Collections.ArrayList virtualDirList = IIS7_Operations.GetVirtualDirectoryList(siteName, applicationPath);

            foreach (SiteVirtualDirectoryInfo vDir in virtualDirList)
            {
                if (vDir.VirtualDirectoryPath != "/")
                {
                    site = new AALogonWebSiteContainer();
                    site.SiteID = vDir.VirtualDirectoryIndex.ToString();
                    site.SiteFullURL = siteName + vDir.VirtualDirectoryPath;

                    // Keyed under the site ID, not the application: directory "/docs" of site 1
                    // gives ...\Config\1\docs, whichever application holds it.
                    site.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + siteID + @"\" + vDir.VirtualDirectoryPath.Substring(1);

                    site.SiteName = vDir.VirtualDirectoryPath.Substring(1);
                    site.IsProtectedSite = false;
                    site.IsMainSite = false;
                    site.IsApplication = false;
                    site.IsVirtualDirectory = true;
                    site.FriendlyDisplayName = "localhost/" + siteName + "/" + vDir.VirtualDirectoryPath.Substring(1);
                    site.WebSiteIndex = webSiteIndex;
                    webSiteIndex = webSiteIndex + 1;
                    webSiteList.Add(site);
                }
            }
        }
    }
}
