/*
 * Holds the values read from one per-site or per-directory registry key under the Config key;
 * RegistryOperations fills one instance per key, and ApplicationController matches RegistryKeyPath
 * and ServiceURL against the IIS entries to mark them protected.
 */
namespace AuthAnvilConfiguration
{
    class AAlogonRegistryContainer
    {

        /// <summary>
        /// Comes from RegistryKey.Name, so it begins with the hive name; the first 19 characters,
        /// "HKEY_LOCAL_MACHINE\", are cut off before the key is opened or deleted.
        /// </summary>
        private string registryKeyPath;
        private string serviceURL;
        private string sessionTimeOut;
        /// <summary>
        /// The multi-string pieces joined with no separator added, so the result stays
        /// ';'-separated only if each stored piece ends in ';'.
        /// </summary>
        private string whiteListedIps;
        private string authorizedGroups;
        private int registryKeyIndex;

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

        public string ServiceURL
        {
            get
            {
                return serviceURL;
            }

            set
            {
                serviceURL = value;
            }
        }

        public string SessionTimeOut
        {
            get
            {
                return sessionTimeOut;
            }

            set
            {
                sessionTimeOut = value;
            }
        }

        public string AuthorizedGroups
        {
            get
            {
                return authorizedGroups;
            }

            set
            {
                authorizedGroups = value;
            }
        }

        public string WhiteListedIPs
        {
            get
            {
                return whiteListedIps;
            }

            set
            {
                whiteListedIps = value;
            }
        }

        public int RegistryKeyIndex
        {
            get
            {
                return registryKeyIndex;
            }

            set
            {
                registryKeyIndex = value;
            }
        }
    }//end class
}
