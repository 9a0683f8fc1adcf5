/*
 * Holds one configuration entry read from the registry.
 * RegistryOperations.ReadALLAAConfigRegistryKeys fills a list of these, and the logon page picks
 * one whose RegistryKeyPath equals, ignoring case, the path it builds from the site number and
 * virtual directory. Every value is a string except RegistryKeyIndex, so callers convert them.
 * SessionTimeOut becomes minutes through Convert.ToInt32, and SiteID and SecondarySiteID fall back
 * to 1 when they do not parse.
 */
namespace AuthAnvilWebLogon
{
    class AAlogonRegistryContainer
    {
        private string registryKeyPath;
        private string serviceURL;
        private string sessionTimeOut;
        private string whiteListedIps;
        private string authorizedGroups;
        private string secondaryServiceURL;
        private string siteID;
        private string secondarySiteID;
        private int registryKeyIndex;

        public string RegistryKeyPath
        {
            set
            {
                registryKeyPath = value;
            }
            get
            {
                return registryKeyPath;
            }

        }

        /// <summary>
        /// Primary token service address, used unless CheckUrlLib.DoesUrlExists reports it missing.
        /// </summary>
        public string ServiceURL
        {
            set
            {
                serviceURL = value;
            }
            get
            {
                return serviceURL;
            }
        }

        /// <summary>
        /// Fallback address, used together with SecondarySiteID when the primary is unreachable.
        /// </summary>
        public string SecondaryServiceURL
        {
            set
            {
                secondaryServiceURL = value;
            }
            get
            {
                return secondaryServiceURL;
            }
        }

        public string SiteID
        {
            set
            {
                siteID = value;
            }
            get
            {
                return siteID;
            }
        }

        public string SecondarySiteID
        {
            set
            {
                secondarySiteID = value;
            }
            get
            {
                return secondarySiteID;
            }
        }

        /// <summary>
        /// Whole minutes as text; it is written into the cookie and the hash as given.
        /// </summary>
        public string SessionTimeOut
        {
            set
            {
                sessionTimeOut = value;
            }
            get
            {
                return sessionTimeOut;
            }
        }
        /// <summary>
        /// Group names separated by ';'; a first entry of "EVERYONE" lets any user through the
        /// group check.
        /// </summary>
        public string AuthorizedGroups
        {
            set
            {
                authorizedGroups = value;
            }
            get
            {
                return authorizedGroups;
            }
        }
        /// <summary>
        /// Client addresses separated by ';', compared exactly with REMOTE_ADDR apart from case.
        /// </summary>
        public string WhiteListedIPs
        {
            set
            {
                whiteListedIps = value;
            }
            get
            {
                return whiteListedIps;
            }
        }

        public int RegistryKeyIndex
        {
            set
            {
                registryKeyIndex = value;
            }
            get
            {
                return registryKeyIndex;
            }
        }
    }
}
