/*
 * Describes one IIS root website or one virtual directory beneath it: IISOperations creates it
 * with IsProtectedSite false, ApplicationController sets that flag when a registry entry with a
 * ServiceURL has the same key path, and the uninstaller then deletes the registry key and script
 * map of each protected entry.
 */
namespace AuthAnvilConfiguration
{
    class AALogonWebSiteContainer
    {

        private string siteID;
        private string siteFullURL;
        private string siteName;
        /// <summary>
        /// Compared upper-cased with RegistryKey.Name, because it is built with
        /// "HKEY_Local_Machine" while the registry reports the hive in capitals.
        /// </summary>
        private string registryKeyPath;
        private bool isProtectedSite;
        private bool isMainSite;
        /// <summary>
        /// Taken from a static counter that no call resets.
        /// </summary>
        private int webSiteIndex;
        private string friendlyDisplayName; //How this will show up in the selection box.

        public string SiteID
        {
            get
            {
                return siteID;
            }

            set
            {
                siteID = value;
            }
        }

        public string SiteFullURL
        {
            get
            {
                return siteFullURL;
            }

            set
            {
                siteFullURL = value;
            }
        }

        public string SiteName
        {
            get
            {
                return siteName;
            }

            set
            {
                siteName = value;
            }
        }

        public string RegistryKeyPath
        {
            get
            {
                return registryKeyPath;
            }

            set
            {
                registryKeyPath = value;
            }
        }

        public bool IsProtectedSite
        {
            get
            {
                return isProtectedSite;
            }

            set
            {
                isProtectedSite = value;
            }
        }

        public bool IsMainSite
        {
            get
            {
                return isMainSite;
            }

            set
            {
                isMainSite = value;
            }
        }

        public int WebSiteIndex
        {
            get
            {
                return webSiteIndex;
            }

            set
            {
                webSiteIndex = value;
            }
        }

        public string FriendlyDisplayName
        {
            get
            {
                return friendlyDisplayName;
            }

            set
            {
                friendlyDisplayName = value;
            }
        }





    }
}
