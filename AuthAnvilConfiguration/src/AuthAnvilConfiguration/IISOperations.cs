/*
 * Builds one flat list of every IIS site on the machine, each site followed by its applications
 * and their virtual directories, as read through the IIS7 helper library. GetRootWebsites resets
 * the shared static list and counter, then calls AddSiteApplicationsToList for each site, which
 * calls AddVirtualDirsToList for each application. The helpers append to that static list, so they
 * only make sense inside that call. Every entry starts unprotected, and its RegistryKeyPath names
 * where that entry's settings sit under the agent's Config key.
 */
using System;
using System.Collections.Generic;
using IxmeRix.Tools.IIS7;

namespace AuthAnvilConfiguration
{
    class IISOperations
    {
        /// <summary>
        /// Static state shared with the helper methods below; it is rebuilt on each GetRootWebsites
        /// call, and webSiteIndex counts from 0 again, so each entry's index is its list position.
        /// </summary>
        public static List<AALogonWebSiteContainer> webSiteList;
        public static int webSiteIndex;

        /// <summary>
        /// Method to retreive all web sites on the local machine
        /// </summary>
        /// <param name="webSites">output paramater holding the sites, applications and virtual directories found</param>
        public static void GetRootWebsites(out List<AALogonWebSiteContainer> webSites)
        {
            webSiteList = new List<AALogonWebSiteContainer>();
            webSiteIndex = 0;
            AALogonWebSiteContainer siteContainer = null;
            // GetSiteList runs before the try, so an exception it throws reaches the caller
            // instead of producing a null result.
            System.Collections.ArrayList iis7Sites = IIS7_Operations.GetSiteList();
            try
            {
                foreach (SiteInfo siteNodes in iis7Sites)
                {
                    siteContainer = new AALogonWebSiteContainer();
                    siteContainer.SiteID = siteNodes.SiteID.ToString();
                    siteContainer.SiteName = siteNodes.SiteName;
                    siteContainer.SiteFullURL = siteNodes.SiteName;
                    // A site's key is named by its numeric ID, so site 1 maps to Config\1.
                    // RegistryOperations later cuts the 19-character hive prefix off this path.
                    siteContainer.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\"  + siteNodes.SiteID.ToString();
                    siteContainer.IsProtectedSite = false;
                    siteContainer.IsMainSite = true;
                    siteContainer.IsApplication = false;
                    siteContainer.IsVirtualDirectory = false;
                    siteContainer.FriendlyDisplayName =  siteNodes.SiteName;
                    siteContainer.WebSiteIndex = webSiteIndex;
                    webSiteIndex += 1;
                    webSiteList.Add(siteContainer);
                    // Adding the site's children straight after it keeps all of a site's entries
                    // directly behind the site's own entry.
                    AddSiteApplicationsToList(siteNodes.SiteName, siteNodes.SiteID.ToString());
                }
                webSites = webSiteList;
            }
            catch (Exception ex)
            {
                // Only an exception whose upper-cased message is exactly "ACCESS IS DENIED." plus
                // CRLF shows the permissions box. Every failure inside the try returns null, so
                // callers must check for null.
                if (ex.Message.ToUpper() == "ACCESS IS DENIED.\r\n")
                {
                    System.Windows.Forms.MessageBox.Show("This application requires Administrator privledges to run -  the application will now exit", "Insufficient Permissions", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
                webSites = null;
            }           
        }

        /// <summary>
        /// Adds the applications of a site, and the virtual directories of each application, to the website list
        /// </summary>
        private static void AddSiteApplicationsToList(string siteName, string siteID)
        {
            AALogonWebSiteContainer siteContainer = null;
            System.Collections.ArrayList iis7AppList = IIS7_Operations.GetApplicationList(siteName);
            foreach (SiteApplicationInfo appNode in iis7AppList)
            {
                // The root application "/" is the site itself and already has an entry, but its
                // virtual directories are still gathered below.
                if (appNode.ApplicationPath != "/")
                {
                    siteContainer = new AALogonWebSiteContainer();
                    // For applications, SiteID holds the application's index from the helper
                    // library, not the parent site's ID, which appears only in the registry path.
                    siteContainer.SiteID = appNode.ApplicationIndex.ToString();
                    siteContainer.SiteFullURL = siteName + appNode.ApplicationPath;
                    // Substring(1) drops the leading slash. Site "Shop" with ID 1 and application
                    // "/store" gives the key Config\1\store and the display name
                    // localhost/Shop/store.
                    siteContainer.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + siteID + @"\" +  appNode.ApplicationPath.Substring(1);
                    siteContainer.SiteName = appNode.ApplicationPath.Substring(1);
                    siteContainer.IsProtectedSite = false;
                    siteContainer.IsMainSite = false;
                    siteContainer.IsVirtualDirectory = false;
                    siteContainer.IsApplication = true;
                    siteContainer.FriendlyDisplayName = "localhost/" + siteName + "/" + appNode.ApplicationPath.Substring(1);
                    siteContainer.WebSiteIndex = webSiteIndex;
                    webSiteIndex += 1;
                    webSiteList.Add(siteContainer);
                }
                AddVirtualDirsToList(siteID, siteName, appNode.ApplicationPath);
            }
        }

        private static void AddVirtualDirsToList(string siteID, string siteName, string applicationPath)
        {
            AALogonWebSiteContainer siteContainer = null;
            System.Collections.ArrayList iis7VirtDirsList = IIS7_Operations.GetVirtualDirectoryList(siteName,applicationPath);
            // A directory's path is relative to its application: "/images" of "/store" is
            // "/store/images" within the site, "/images" of "/" stays "/images".
            string applicationPrefix = applicationPath.TrimEnd('/');
            foreach (SiteVirtualDirectoryInfo appNode in iis7VirtDirsList)
            {
                // Each application's own root directory "/" is skipped, because it is the
                // application or site entry already added.
                if (appNode.VirtualDirectoryPath != "/" )
                {
                    siteContainer = new AALogonWebSiteContainer();
                    siteContainer.SiteID = appNode.VirtualDirectoryIndex.ToString();
                    siteContainer.SiteFullURL = siteName + applicationPrefix + appNode.VirtualDirectoryPath;
                    // The key is placed under the site ID, one level down like an application's,
                    // and names the application path too, as in Config\siteID\store/images.
                    siteContainer.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + siteID + @"\" + (applicationPrefix + appNode.VirtualDirectoryPath).Substring(1);
                    // SiteName keeps only the directory's own path without its slash, such as
                    // images, while the full URL and the key include the application prefix.
                    siteContainer.SiteName = appNode.VirtualDirectoryPath.Substring(1);
                    siteContainer.IsProtectedSite = false;
                    siteContainer.IsMainSite = false;
                    siteContainer.IsApplication = false;
                    siteContainer.IsVirtualDirectory = true;
                    
                    
                    siteContainer.FriendlyDisplayName = "localhost/" + siteName + applicationPrefix + appNode.VirtualDirectoryPath;
                    siteContainer.WebSiteIndex = webSiteIndex;
                    webSiteIndex += 1;
                    webSiteList.Add(siteContainer);
                }
            }
        }
    }
}
