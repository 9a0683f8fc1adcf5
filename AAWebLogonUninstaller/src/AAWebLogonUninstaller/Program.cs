using AuthAnvilConfiguration;
using System.Collections.Generic;
using System.DirectoryServices;

namespace AAWebLogonUninstaller
{
    class Program
    {
       
        /// <summary>
        /// Both lists are filled by PopulateLists. webSiteList is null when IIS could not be
        /// listed.
        /// </summary>
        static private List<AALogonWebSiteContainer> webSiteList;
        static private List<AAlogonRegistryContainer> registryList;

        static void Main(string[] args)
        {
            // 0 means IIS was listed; on 1 no per-site registry keys or script maps are touched.
            int status = PopulateLists();
           
            if (status == 0)
            {

                DeleteEntries();
                
            }

            // This runs whatever the status and removes the whole agent key tree, so per-site keys
            // not deleted above go with it. Its errors are ignored.
            try
            {
                RegistryOperations.DeleteWebLogonMain();
            }

            catch
            {
            }
        }


        /// <summary>
        /// This method obtains a list of all the websites that IIS currently knows about,
        /// with their protection state, and reads the AAWebLogonAgent registry keys.
        /// </summary>
        /// <returns>0: Success, 1: Not Success </returns>
        private static int PopulateLists()
        {
            int status = 0;

            ApplicationController.DetermineWebsiteProtectedState(out webSiteList);

            if (webSiteList != null)
            {
                RegistryOperations.ReadALLAAConfigRegistryKeys(out registryList);
            }
            else
            {
                status = 1;
            }

            return status;
        }

        /// <summary>
        /// this method deletes all of the AuthAnvilWebLogon entries from the registry and from inside IIS.
        /// </summary>
        private static void DeleteEntries()
        {
            try
            {
                // Script map errors are logged inside the call and do not reach this point.
                for (int i = 0; i < webSiteList.Count; i++)
                {
                    if (webSiteList[i].IsProtectedSite == true)
                    {

                        // The registry key is deleted before the script map entry. A failed
                        // deletion is logged, and the script map entry and later sites are still
                        // processed; the key goes with the whole tree afterwards.
                        try
                        {
                            RegistryOperations.DeleteRegistryEntry(webSiteList[i].RegistryKeyPath);
                        }
                        catch (System.Exception ex)
                        {
                            Logger.WriteToLogFile("DeleteRegistryEntry failed for " + webSiteList[i].RegistryKeyPath + " with the following exception:" + ex.Message);
                        }
                        IISConfiguration.RemoveWebLogonDllFromSelectedWebsite(webSiteList[i].SiteFullURL);

                    }
                }
            }
            catch
            {

            }
        }

    }
}
