/*
 * Works out which root websites are already protected by joining the IIS site list with the
 * configuration registry keys. Each site whose RegistryKeyPath equals, ignoring case, the path of
 * any key with a non-null ServiceURL is marked protected. Other sites keep their previous value.
 */
namespace AuthAnvilConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    class ApplicationController
    {
        #region Methods
        public static void DetermineWebsiteProtectedState(out List<AALogonWebSiteContainer> updatedWebsiteList)
        {
            List<AALogonWebSiteContainer> webSites;
            IISOperations.GetRootWebsites(out webSites);
            List<AAlogonRegistryContainer> aaRegKeyList;
            RegistryOperations.ReadALLAAConfigRegistryKeys(out aaRegKeyList);
            // If either read yields null, no matching is done and webSites is handed back as read,
            // possibly null.
            if (aaRegKeyList != null && webSites != null)
            {
                for (int i = 0; i < aaRegKeyList.Count; i++)
                {
                    string compareString = aaRegKeyList[i].RegistryKeyPath;
                    for (int j = 0; j < webSites.Count; j++)
                    {
                        if (webSites[j].RegistryKeyPath.ToUpper() == compareString.ToUpper() && aaRegKeyList[i].ServiceURL != null)
                        {
                            webSites[j].IsProtectedSite = true;
                        }

                    }
                }
            }
            updatedWebsiteList = webSites;
        }
        #endregion
    }
}
