using System;
using System.Collections.Generic;

namespace AuthAnvilConfiguration
{
    /// <summary>
    /// This class combines the IIS website list with the registry configuration.
    /// </summary>
    class ApplicationController
    {

        /// <summary>
        /// This method is responsible for setting an IIS website as having already been protected. 
        /// </summary>
        /// <param name="updatedWebsiteList"></param>
        public static void DetermineWebsiteProtectedState(out List<AALogonWebSiteContainer> updatedWebsiteList)
        {
            // A site counts as protected only when a config key with the same path exists and has
            // a ServiceUrl value.
            List<AALogonWebSiteContainer> webSiteList;
            List<AAlogonRegistryContainer> registryList;

            IISOperations.GetRootWebsites(out webSiteList);
            RegistryOperations.ReadALLAAConfigRegistryKeys(out registryList);

            // The registry list is never null, so only a failed IIS listing skips the marking.
            if (registryList != null & webSiteList != null)
            {
                for (int i = 0; i < registryList.Count; i++)
                {
                    string registryKeyPath = registryList[i].RegistryKeyPath;

                    for (int j = 0; j < webSiteList.Count; j++)
                    {
                        // Paths are compared upper-cased because IISOperations writes
                        // "HKEY_Local_Machine" while RegistryKey.Name returns
                        // "HKEY_LOCAL_MACHINE".
                        if (webSiteList[j].RegistryKeyPath.ToUpper() == registryKeyPath.ToUpper() && registryList[i].ServiceURL != null)
                        {
                            webSiteList[j].IsProtectedSite = true;
                        }
                    }
                }
            }

            // This is null when IIS listing failed, and callers take null as failure.
            updatedWebsiteList = webSiteList;

        } // end determine which online websites are protected and which are not.




    }
}
