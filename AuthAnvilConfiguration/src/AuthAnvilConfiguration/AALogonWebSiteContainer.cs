/*
 * Holds one IIS website, application or virtual directory entry as plain settable values with no
 * logic of its own. DetermineWebsiteProtectedState in ApplicationController compares
 * RegistryKeyPath with the paths of the configuration registry keys, ignoring case. On a match
 * whose service URL is present, it sets IsProtectedSite to true. Every other property is filled
 * and read elsewhere.
 */
namespace AuthAnvilConfiguration
{
    class AALogonWebSiteContainer
    {
        #region Member Variables
        private string siteID;
        private string siteFullURL;
        private string siteName;
        /// <summary>
        /// Compared against AAlogonRegistryContainer.RegistryKeyPath after both sides are
        /// upper-cased, so "Key\Site1" and "KEY\SITE1" count as the same key.
        /// </summary>
        private string registryKeyPath;
        /// <summary>
        /// Starts false. DetermineWebsiteProtectedState only ever sets it to true, never back, so a
        /// site stays unprotected unless a matching registry key with a non-null service URL is
        /// found.
        /// </summary>
        private bool isProtectedSite = false;
        /// <summary>
        /// IsMainSite, IsApplication and IsVirtualDirectory are independent flags; nothing here
        /// ties them together or stops more than one from being true.
        /// </summary>
        private bool isMainSite;
        private bool isApplication;
        private bool isVirtualDirectory;
        private int webSiteIndex;
        private string friendlyDisplayName;
        #endregion Member Variables

        #region Properties
        public string SiteID
        {
            get
            {
                return this.siteID;
            }
            set
            {
                this.siteID = value;
            }
        }

        public string SiteFullURL
        {
            get
            {
                return this.siteFullURL;
            }
            set
            {
                this.siteFullURL = value;
            }
        }

        public string SiteName
        {
            get
            {
                return this.siteName;
            }
            set
            {
                this.siteName = value;
            }
        }

        public string RegistryKeyPath
        {
            get
            {
                return this.registryKeyPath;
            }
            set
            {
                this.registryKeyPath = value;
            }
        }

        public bool IsProtectedSite
        {
            get
            {
                return this.isProtectedSite;
            }
            set
            {
                this.isProtectedSite = value;
            }
        }

        public bool IsMainSite
        {
            get
            {
                return this.isMainSite;
            }
            set
            {
                this.isMainSite = value;
            }
        }

        public int WebSiteIndex
        {
            get
            {
                return this.webSiteIndex;
            }
            set
            {
                this.webSiteIndex = value;
            }
        }
        public string FriendlyDisplayName
        {
            get
            {
                return this.friendlyDisplayName;
            }
            set
            {
                this.friendlyDisplayName = value;
            }
        }
        public bool IsApplication
        {
            get
            {
                return this.isApplication;
            }
            set
            {
                this.isApplication = value;
            }
        }
        public bool IsVirtualDirectory
        {
            get
            {
                return this.isVirtualDirectory;
            }
            set
            {
                this.isVirtualDirectory = value;
            }
        }
        #endregion Properties
    }
}
