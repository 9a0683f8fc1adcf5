using System;
using System.Collections.Generic;
using Microsoft.Win32;


namespace AuthAnvilConfiguration
{
    /// <summary>
    /// This class will hold all methods that are responsible for creating and changing registry keys in the configuration utility.
    /// </summary>
    class RegistryOperations
    {
        /// <summary>
        /// RegIndex is static and never reset, so each read numbers its entries after the last
        /// index of the previous read.
        /// </summary>
        static int RegIndex = 0;
        static List<AAlogonRegistryContainer> aaWebAgentRegistryList;

        /// <summary>
        /// This method reads all the configuration registry keys that are used in the AAWebLogon COM object.
        /// It populates a list of containers which house the configuration information from the registry.
        /// That list is passed out as a parameter of this method
        /// </summary>
        /// <param name="aaWebLogonRegistryKeys"></param>
        public static void ReadALLAAConfigRegistryKeys(out List<AAlogonRegistryContainer> aaWebLogonRegistryKeys)
        {

            // GetWebsiteVirtualDirectoryKeys appends to this static list, so it must be created
            // before the loop.
            aaWebAgentRegistryList = new List<AAlogonRegistryContainer>();

            AAlogonRegistryContainer aaWebLogonKeysInstance = null;

            // When the Config key is absent, an empty list is handed out, never null.
            RegistryKey aaWebAgentRegistryKeys = Registry.LocalMachine.OpenSubKey(GlobalConstants.HKLM_SK_AAWEBAGENT_CONFIG);

            if (aaWebAgentRegistryKeys != null)
            {
                foreach (string websiteKey in aaWebAgentRegistryKeys.GetSubKeyNames())
                {
                    aaWebLogonKeysInstance = new AAlogonRegistryContainer();

                    using (RegistryKey aaWebLogonKeyRegistryPath = aaWebAgentRegistryKeys.OpenSubKey(websiteKey))
                    {
                        // Name includes the hive, as "HKEY_LOCAL_MACHINE\...\Config\1". Callers
                        // strip the first 19 characters to reopen it under LocalMachine.
                        aaWebLogonKeysInstance.RegistryKeyPath = aaWebLogonKeyRegistryPath.Name;

                        string[] valueNames = aaWebLogonKeyRegistryPath.GetValueNames();

                        foreach (string valueName in valueNames)
                        {

                            // Names are matched upper-cased, so "ServiceUrl" as written by
                            // CreateWebSiteRegistryKeys hits the SERVICEURL case. Other value
                            // names are ignored.
                            switch (valueName.ToUpper())
                            {
                                case @"AUTHORIZEDGROUPS":

                                    // Multi-string elements are joined with no separator. Elements
                                    // written by CreateArrayFromStrings already end in ';', so
                                    // {"a;","b;"} reads back as "a;b;".
                                    string[] authorizedGroupsReturnString = (string[])aaWebLogonKeyRegistryPath.GetValue(valueName);

                                    for (int j = 0; j < authorizedGroupsReturnString.Length; j++)
                                    {

                                        aaWebLogonKeysInstance.AuthorizedGroups = aaWebLogonKeysInstance.AuthorizedGroups + authorizedGroupsReturnString[j];

                                    }



                                    break;

                                case @"SERVICEURL":

                                    aaWebLogonKeysInstance.ServiceURL = aaWebLogonKeyRegistryPath.GetValue(valueName).ToString();

                                    break;

                                case @"SESSIONTIMEOUT":

                                    aaWebLogonKeysInstance.SessionTimeOut = aaWebLogonKeyRegistryPath.GetValue(valueName).ToString();

                                    break;

                                case @"WHITELISTEDIPS":

                                    string[] whiteListedIPReturnString = (string[])aaWebLogonKeyRegistryPath.GetValue(valueName);

                                    for (int j = 0; j < whiteListedIPReturnString.Length; j++)
                                    {

                                        aaWebLogonKeysInstance.WhiteListedIPs = aaWebLogonKeysInstance.WhiteListedIPs + whiteListedIPReturnString[j];

                                    }


                                    break;
                            }//end switch
                        } //end loop
                    }

                    if (aaWebLogonKeysInstance != null)
                    {
                        aaWebLogonKeysInstance.RegistryKeyIndex = RegIndex;

                        aaWebAgentRegistryList.Add(aaWebLogonKeysInstance);
                        RegIndex++;

                        // The child keys of each site key are appended right after it, one level
                        // deep only.
                        GetWebsiteVirtualDirectoryKeys(aaWebLogonKeysInstance.RegistryKeyPath);

                    } // end if aawebloginstance is not null

                }//end actual key for loop
                aaWebAgentRegistryKeys.Close();
            }

            aaWebLogonRegistryKeys = aaWebAgentRegistryList;

        }//end method

        /// <summary>
        /// Adds each child key of a site config key to the shared list as a flat entry, numbered
        /// from the same RegIndex. The site key is expected to exist, since it was just enumerated.
        /// </summary>
        private static void GetWebsiteVirtualDirectoryKeys(string webSiteKeyToCheck)
        {
            // 19 is the length of "HKEY_LOCAL_MACHINE\", the prefix RegistryKey.Name adds.
            string tempRegString = webSiteKeyToCheck.Substring(19);
            RegistryKey websiteKeys = Registry.LocalMachine.OpenSubKey(tempRegString);

            AAlogonRegistryContainer aaWebLogonKeysInstance = null;

            foreach (string websiteKey in websiteKeys.GetSubKeyNames())
            {
                aaWebLogonKeysInstance = new AAlogonRegistryContainer();

                using (RegistryKey aaWebLogonKeyRegistryPath = websiteKeys.OpenSubKey(websiteKey))
                {
                    aaWebLogonKeysInstance.RegistryKeyPath = aaWebLogonKeyRegistryPath.Name;

                    string[] valueNames = aaWebLogonKeyRegistryPath.GetValueNames();

                    foreach (string valueName in valueNames)
                    {

                        switch (valueName.ToUpper())
                        {
                            case @"AUTHORIZEDGROUPS":

                                string[] authorizedGroupsReturnString = (string[])aaWebLogonKeyRegistryPath.GetValue(valueName);

                                for (int j = 0; j < authorizedGroupsReturnString.Length; j++)
                                {

                                    aaWebLogonKeysInstance.AuthorizedGroups = aaWebLogonKeysInstance.AuthorizedGroups + authorizedGroupsReturnString[j];

                                }



                                break;

                            case @"SERVICEURL":

                                aaWebLogonKeysInstance.ServiceURL = aaWebLogonKeyRegistryPath.GetValue(valueName).ToString();

                                break;

                            case @"SESSIONTIMEOUT":

                                aaWebLogonKeysInstance.SessionTimeOut = aaWebLogonKeyRegistryPath.GetValue(valueName).ToString();

                                break;

                            case @"WHITELISTEDIPS":

                                string[] whiteListedIPReturnString = (string[])aaWebLogonKeyRegistryPath.GetValue(valueName);

                                for (int j = 0; j < whiteListedIPReturnString.Length; j++)
                                {

                                    aaWebLogonKeysInstance.WhiteListedIPs = aaWebLogonKeysInstance.WhiteListedIPs + whiteListedIPReturnString[j];

                                }


                                break;
                        }//end switch
                    } //end inner foreach
                }

                if (aaWebLogonKeysInstance != null)
                {
                    aaWebLogonKeysInstance.RegistryKeyIndex = RegIndex;

                    aaWebAgentRegistryList.Add(aaWebLogonKeysInstance);
                    RegIndex++;

                } // end if aawebloginstance is not null

            }//end actual key for loop
            websiteKeys.Close();
        }

        /// <summary>
        /// This method returns the URL that is configured in the AnvilCOM registry key.
        /// This COM object holds the location of AuthAnvilServer and the TokenValidator service. 
        /// </summary>
        /// <returns>String AuthAnvil Service URL location</returns>
        public static string GetAuthAnvilServiceURL()
        {
            string keepAliveURL = null;
            string authAnvilCOMKeyPath = @"SOFTWARE\IxmeRix\AnvilCOM";

            RegistryKey authAnvilCOMKey = Registry.LocalMachine.OpenSubKey(authAnvilCOMKeyPath);

            if (authAnvilCOMKey != null)
            {

                string[] subValues = authAnvilCOMKey.GetValueNames();

                foreach (string value in subValues)
                {

                    switch (value.ToUpper())
                    {
                        case @"KEEPALIVEURL":

                            keepAliveURL = authAnvilCOMKey.GetValue(value).ToString();
                            break;
                    }

                }
                authAnvilCOMKey.Close();
            }

            // Falls back to the local TokenValidator address when the key or value is absent.
            if (keepAliveURL == null)
            {
                keepAliveURL = @"http://localhost/TokenValidator/TokenValidator.asmx";

            }

            return keepAliveURL;

        }//end method


        /// <summary>
        /// This method gets called when the user wants to create a new web protected directory. 
        /// It is responsible for creating the appropriate registry keys inside of the registry.
        /// </summary>
        /// <param name="siteKeys"></param>
        public static void CreateWebSiteRegistryKeys(AAlogonRegistryContainer siteKeys)
        {
            // CreateSubKey opens the key when it already exists, so these values overwrite the old
            // ones.
            string configKeyPath = siteKeys.RegistryKeyPath.Substring(19);
            RegistryKey localMachineKey = Registry.LocalMachine;
            RegistryKey aaWebLogonSiteConfigKey = localMachineKey.CreateSubKey(configKeyPath);

            // Both strings are ';'-separated, as ReadALLAAConfigRegistryKeys builds them.
            string[] authorizedGroupsArray = CreateArrayFromStrings(siteKeys.AuthorizedGroups);
            string[] whiteListedIpsArray = CreateArrayFromStrings(siteKeys.WhiteListedIPs);

            try
            {
                aaWebLogonSiteConfigKey.SetValue(GlobalConstants.REGVALNAME_AUTHORIZEDGROUPS, authorizedGroupsArray, RegistryValueKind.MultiString);
                aaWebLogonSiteConfigKey.SetValue(GlobalConstants.REGVALNAME_SERVICEURL, siteKeys.ServiceURL, RegistryValueKind.String);
                aaWebLogonSiteConfigKey.SetValue(GlobalConstants.REGVALNAME_SESSIONTIEMOUT, siteKeys.SessionTimeOut, RegistryValueKind.String);
                aaWebLogonSiteConfigKey.SetValue(GlobalConstants.REGVALNAME_WHITELISTEDIPS, whiteListedIpsArray, RegistryValueKind.MultiString);
            }
            finally
            {
                aaWebLogonSiteConfigKey.Close();
            }
        }

        public static void AppendRegistryKeys()
        {

        }

        /// <summary>
        /// Method used to turn a semicolon delimitted set of Strings into a String Array.
        /// This method us used in the RegistryOperations.CreateWebSiteRegistryKeys method (for the AAWebLogon agent).
        /// </summary>
        /// <param name="valueIn"></param>
        /// <returns></returns>
        private static string[] CreateArrayFromStrings(string valueIn)
        {
            string[] returnstring = null;

            if (valueIn != null)
            {
                string[] tempArray1 = valueIn.Split(';');
                // Only the pieces that are kept take a slot, so "ab;cd;", "ab;cd" and "ab;;cd" all
                // yield {"ab;","cd;"}.
                List<string> keptPieces = new List<string>();

                for (int i = 0; i < tempArray1.Length; i++)
                {

                    // Pieces of one character or less are not copied.
                    if (tempArray1[i].Length > 1)
                    {
                        keptPieces.Add(tempArray1[i] + @";");

                    }

                }
                returnstring = keptPieces.ToArray();
            }

            else
            {
                // A null value is stored as a single empty string.
                returnstring = new string[1];
                returnstring[0] = @"";
            }

            return returnstring;

        }//end method
        /// <summary>
        /// This method gets called when the user wants to remove web protection from an IIS Directory
        /// </summary>
        /// <param name="regPath"></param>
        public static void DeleteRegistryEntry(string regPath)
        {
            // This strips the 19-character hive prefix from a path taken from RegistryKey.Name or
            // built by IISOperations.
            string tempRegString = regPath.Substring(19);
            RegistryKey localMachineKey = Registry.LocalMachine;
            // DeleteSubKey removes only this key and throws when it still has child keys.
            localMachineKey.DeleteSubKey(tempRegString);
        }


        /// <summary>
        /// This method deletes the main AuthAnvilWebLogon registry subkey
        /// </summary>
        public static void DeleteWebLogonMain()
        {
            RegistryKey localMachineKey = Registry.LocalMachine;
            // DeleteSubKeyTree removes the root key together with Config and every site key
            // beneath it.
            localMachineKey.DeleteSubKeyTree(GlobalConstants.HKLM_RK_AAWEBAGENT);
        }

    }//end class
}
