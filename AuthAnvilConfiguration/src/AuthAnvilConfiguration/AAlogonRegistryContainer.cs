/*
 * Holds the values of one configuration registry key as plain settable strings and an index, with
 * no parsing or validation. DetermineWebsiteProtectedState reads only two of them. It uses
 * RegistryKeyPath to find the matching website container, and a non-null ServiceURL is what marks
 * that website as protected.
 */
namespace AuthAnvilConfiguration
{
    class AAlogonRegistryContainer
    {
        #region Variable Declaration
            /// <summary>
            /// Matched against AALogonWebSiteContainer.RegistryKeyPath with ToUpper applied to both
            /// sides, so case never matters.
            /// </summary>
            private string registryKeyPath;
            /// <summary>
            /// Null means no service URL was read. A key with a null ServiceURL never marks a
            /// website protected, even when its path matches.
            /// </summary>
            private string serviceURL;
            /// <summary>
            /// Kept as a string; nothing here converts it to a number, so an empty or non-numeric
            /// value is stored as given.
            /// </summary>
            private string sessionTimeOut;
            private string whiteListedIps;
            private string authorizedGroups;
            private int registryKeyIndex;
            /// <summary>
            /// The secondary URL and site ID sit beside the primary pair, but the protected-state
            /// check looks only at ServiceURL, never at SecondaryServiceURL.
            /// </summary>
            private string secondaryServiceURL;
            private string siteID;
            private string secondarySiteID;
        #endregion

        #region Properties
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
        
        public string ServiceURL
        {
            get
            {
                return this.serviceURL;
            }
            set
            {
                this.serviceURL = value;
            }
        }

        public string SecondaryServiceURL
        {
            get
            {
                return this.secondaryServiceURL;
            }
            set
            {
                this.secondaryServiceURL = value;
            }
        }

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

        public string SecondarySiteID
        {
            get
            {
                return this.secondarySiteID;
            }
            set
            {
                this.secondarySiteID = value;
            }
        }
        
        public string SessionTimeOut
        {
            get
            {
                return this.sessionTimeOut;
            }
            set
            {
                this.sessionTimeOut = value;
            }
        }

        public string AuthorizedGroups
        {
            get
            {
                return this.authorizedGroups;
            }
            set
            {
                this.authorizedGroups = value;
            }
        }

        public string WhiteListedIPs
        {
            get
            {
                return this.whiteListedIps;
            }
            set
            {
                this.whiteListedIps = value;
            }    
        }

        public int RegistryKeyIndex
        {
            get
            {
                return this.registryKeyIndex;
            }
            set
            {
                this.registryKeyIndex = value;
            }
        }
        #endregion
    }
}
