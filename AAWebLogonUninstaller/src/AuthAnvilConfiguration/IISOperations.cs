/*
 * Enumerates the IIS metabase through ADSI and builds a flat list with each root website followed
 * by its virtual directories, giving each entry its metabase path, a registry key path mirroring
 * the Config layout and a display name. GetRootWebsites creates the list and
 * AddVirtualDirectoriesToList appends to it through the shared static field, while both draw
 * numbers from one static counter. Any exception during enumeration makes GetRootWebsites hand
 * back null instead of a partial list.
 */
using System;
using System.DirectoryServices;
using System.Collections.Generic;

namespace AuthAnvilConfiguration
{
    class IISOperations
    {
        public static List<AALogonWebSiteContainer> webSiteList; 
        /// <summary>
        /// Not reset by GetRootWebsites, so a second enumeration continues numbering where the
        /// first stopped.
        /// </summary>
        public static int webSiteIndex;

        /// <summary>
        /// This method is used to pull the main websites from IIS. 
        /// </summary>
        /// <param name="webSites"></param>
        public static void GetRootWebsites(out List<AALogonWebSiteContainer> webSites)
        {

            // A fresh list per call, so a list returned earlier is not appended to.
            webSiteList = new List<AALogonWebSiteContainer>();

            AALogonWebSiteContainer wsContainer = null;

            string entryKeyPath = GlobalConstants.IIS_MAIN_PATH_WEBSITES;

            try
            {

                DirectoryEntry iisEntry = new DirectoryEntry(entryKeyPath);


                foreach (DirectoryEntry ChildDir in iisEntry.Children)
                {
                    if (ChildDir.SchemaClassName == "IIsWebServer")
                    {

                        wsContainer = new AALogonWebSiteContainer();

                        wsContainer.SiteID = ChildDir.Name;


                        if (ChildDir.Properties["ServerComment"].Value != null)
                        {
                            wsContainer.SiteName = ChildDir.Properties["ServerComment"].Value.ToString();

                        }
                        else
                        {
                            wsContainer.SiteName = "unknown";

                        }

                        wsContainer.SiteFullURL = @"IIS://localhost/w3svc/" + ChildDir.Name + @"/root";

                        wsContainer.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" + ChildDir.Name;

                        wsContainer.IsProtectedSite = false;

                        wsContainer.IsMainSite = true;

                        wsContainer.FriendlyDisplayName = CreateWebsiteFriendlyName(wsContainer.SiteFullURL, wsContainer.SiteName);

                        //webSite.IsProtectedSite determined in the determine website protection status step.
                        wsContainer.WebSiteIndex = webSiteIndex;
                        // Incremented before the directories are added, so a site numbered 4 with
                        // two directories gives them 5 and 6.
                        webSiteIndex++;
                        webSiteList.Add(wsContainer);



                        // Has no try block of its own, so an exception from a directory lookup
                        // reaches the catch below and discards the whole list.
                        AddVirtualDirectoriesToList(wsContainer.SiteFullURL, wsContainer.SiteID, wsContainer.SiteName);





                    }

                    ChildDir.Dispose();
                }
                iisEntry.Dispose();


                webSites = webSiteList;

            }
            catch (Exception)
            {

                // PopulateLists takes null as failure, so no per-site entries are deleted.
                webSites = null;


            }//end catch

        }

        private static void AddVirtualDirectoriesToList(string mainSitePath, string siteID, string webSiteName)
        {
            AALogonWebSiteContainer webSite = null;

            DirectoryEntry iisEntry = new DirectoryEntry(mainSitePath);


            foreach (DirectoryEntry ChildDir in iisEntry.Children)
            {
                // Names beginning with an underscore are skipped.
                if (ChildDir.Name.Substring(0, 1) != "_")
                {
                    webSite = new AALogonWebSiteContainer();

                    webSite.SiteID = ChildDir.Name;

                    webSite.SiteFullURL = mainSitePath + "/" + ChildDir.Name;

                    // The "root" segment is left out: directory "app" of site "1" maps to
                    // Config\1\app, the two-level layout GetWebsiteVirtualDirectoryKeys reads.
                    webSite.RegistryKeyPath = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\" +
                        siteID + @"\" + ChildDir.Name;



                    if (ChildDir.Properties["ServerComment"].Value != null)
                    {
                        webSite.SiteName = ChildDir.Properties["ServerComment"].Value.ToString();

                    }
                    else
                    {
                        webSite.SiteName = "unknown";

                    }

                    webSite.IsProtectedSite = false;

                    webSite.IsMainSite = false;

                    // Built from the parent site's name, not the directory's own SiteName.
                    webSite.FriendlyDisplayName = CreateWebsiteFriendlyName(webSite.SiteFullURL, webSiteName);

                    //webSite.IsProtectedSite determined in the determine website protection status step.
                    webSite.WebSiteIndex = webSiteIndex;
                    webSiteIndex++;
                    webSiteList.Add(webSite);
                }

                ChildDir.Dispose();
            }
            iisEntry.Dispose();


        }//end method

        /// <summary>
        /// Method builds the display name of a website or virtual directory.
        /// </summary>
        /// <param name="fullSiteURL"></param>
        /// <param name="siteName"></param>
        /// <returns></returns>
        private static string CreateWebsiteFriendlyName(string fullSiteURL, string siteName)
        {
            string friendlyName = null;

            string[] tempFriendlyDisplayString = fullSiteURL.Split('/');

            if (tempFriendlyDisplayString.Length < 7)
            {
                friendlyName = tempFriendlyDisplayString[2] + @"/" + siteName;

            }

            else
            {
                friendlyName = tempFriendlyDisplayString[2] + @"/" + siteName + @"/" + tempFriendlyDisplayString[6];
            }

            return friendlyName;
        }
    }
}
