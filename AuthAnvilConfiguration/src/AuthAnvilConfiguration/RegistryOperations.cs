/*
 * Reads and writes the web logon agent's per-directory settings under
 * HKLM\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config, where each site-ID key can hold child keys for
 * applications and directories. ReadALLAAConfigRegistryKeys walks the site keys, and
 * GetWebsiteVirtualDirectoryKeys walks each site's direct children. Both append containers to one
 * static list and number them with the static RegIndex. CreateWebSiteRegistryKeys writes a
 * container back, turning its ';'-joined group and IP strings into multi-string values that the
 * read side joins again. Paths arrive fully qualified, and each method strips the hive prefix
 * before opening a key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AuthAnvilConfiguration
{
    class RegistryOperations
    {
        /// <summary>
        /// RegIndex is never reset, while the list is rebuilt on each read, so a second read in the
        /// same process numbers entries from where the first stopped.
        /// </summary>
        static int RegIndex;
        static List<AAlogonRegistryContainer> aaWebAgentRegistryList;

        public static void ReadALLAAConfigRegistryKeys(out List<AAlogonRegistryContainer> aaWebLogonRegistryKeys)
        {
            aaWebAgentRegistryList = new List<AAlogonRegistryContainer>();
            AAlogonRegistryContainer aaRegCon = null;
            RegistryKey aaLogonConfigKey = Registry.LocalMachine.OpenSubKey(GlobalConstants.HKLM_SK_AAWEBAGENT_CONFIG);
            // With no Config key, the result is an empty list, not null.
            if (aaLogonConfigKey != null)
            {
                
                foreach (string regSubKey in aaLogonConfigKey.GetSubKeyNames())
                {
                    // Every subkey becomes an entry even when it holds no values, and its fields
                    // then keep their defaults.
                    aaRegCon = new AAlogonRegistryContainer();
                    RegistryKey aaWebAgentKeys = aaLogonConfigKey.OpenSubKey(regSubKey);
                    try
                    {
                        // Name includes the hive, as in
                        // HKEY_LOCAL_MACHINE\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\1, which is
                        // why later code cuts 19 characters off.
                        aaRegCon.RegistryKeyPath = aaWebAgentKeys.Name;
                        foreach (string regValueName in aaWebAgentKeys.GetValueNames())
                        {
                            // Names are compared in upper case, so any casing matches. Values with
                            // other names, such as Enabled, are skipped.
                            switch (regValueName.ToUpper())
                            {
                                case "AUTHORIZEDGROUPS":
                                    // The cast expects a REG_MULTI_SZ value. Entries are joined
                                    // with no separator, which restores the string because each
                                    // entry was written with its trailing ';', so {"ab;","cd;"}
                                    // becomes "ab;cd;". Any other value type throws out of the
                                    // method after the finally disposes the key.
                                    string[] AuthArray = (string[])aaWebAgentKeys.GetValue(regValueName);
                                    for (int j = 0; j < AuthArray.Length; j++)
                                    {
                                        aaRegCon.AuthorizedGroups += AuthArray[j];
                                    }
                                    break;
                                case "SERVICEURL":
                                    // ToString() on a DWORD value gives its decimal text, so these
                                    // fields take either string or numeric values.
                                    aaRegCon.ServiceURL = aaWebAgentKeys.GetValue(regValueName).ToString();
                                    break;
                                case "SECONDARYSERVICEURL":
                                    aaRegCon.SecondaryServiceURL = aaWebAgentKeys.GetValue(regValueName).ToString();
                                    break;
                                case "SITEID":
                                    aaRegCon.SiteID = aaWebAgentKeys.GetValue(regValueName).ToString();
                                    break;
                                case "SECONDARYSITEID":
                                    aaRegCon.SecondarySiteID = aaWebAgentKeys.GetValue(regValueName).ToString();
                                    break;
                                case "SESSIONTIMEOUT":
                                    aaRegCon.SessionTimeOut = aaWebAgentKeys.GetValue(regValueName).ToString();
                                    break;
                                case "WHITELISTEDIPS":
                                    string[] whiteListArray = (string[])aaWebAgentKeys.GetValue(regValueName);
                                    for (int i = 0; i < whiteListArray.Length; i++)
                                    {
                                        aaRegCon.WhiteListedIPs += whiteListArray[i];
                                    }
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        if (aaWebAgentKeys != null) aaWebAgentKeys.Dispose();
                    }
                    if ( aaRegCon != null)
                    {

                            aaRegCon.RegistryKeyIndex = RegIndex;
                            aaWebAgentRegistryList.Add(aaRegCon);
                            RegIndex += 1;
                            // The children are appended right after their site entry. Only direct
                            // children are read, and deeper keys are not visited.
                            GetWebsiteVirtualDirectoryKeys(aaRegCon.RegistryKeyPath);
                    }
                }
                aaLogonConfigKey.Close();
            }
            // The out parameter is the static list itself; a later read assigns a new list to the
            // field, leaving a list handed out earlier unchanged.
            aaWebLogonRegistryKeys = aaWebAgentRegistryList;
        }

        private static void GetWebsiteVirtualDirectoryKeys(string webSiteKeyToCheck)
        {
            // 19 is the length of HKEY_LOCAL_MACHINE plus its backslash, so the full name becomes
            // the HKLM-relative path SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\1.
            string subKeyValue = webSiteKeyToCheck.Substring(19);
            RegistryKey webSiteVirtualKeys = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyValue);

            AAlogonRegistryContainer aaRegCon = null;
            foreach (string regSubKey in webSiteVirtualKeys.GetSubKeyNames())
            {
                aaRegCon = new AAlogonRegistryContainer();
                RegistryKey aaWebAgentKeys = webSiteVirtualKeys.OpenSubKey(regSubKey);
                try
                {
                    aaRegCon.RegistryKeyPath = aaWebAgentKeys.Name;
                    foreach (string regValueName in aaWebAgentKeys.GetValueNames())
                    {
                        // Value parsing is the same as in ReadALLAAConfigRegistryKeys, including
                        // the joining of multi-string values.
                        switch (regValueName.ToUpper())
                        {
                            case "AUTHORIZEDGROUPS":
                                string[] AuthArray = (string[])aaWebAgentKeys.GetValue(regValueName);
                                for (int j = 0; j < AuthArray.Length; j++)
                                {
                                    aaRegCon.AuthorizedGroups += AuthArray[j];
                                }
                                break;
                            case "SERVICEURL":
                                aaRegCon.ServiceURL = aaWebAgentKeys.GetValue(regValueName).ToString();
                                break;
                            case "SECONDARYSERVICEURL":
                                aaRegCon.SecondaryServiceURL = aaWebAgentKeys.GetValue(regValueName).ToString();
                                break;
                           case "SITEID":
                                aaRegCon.SiteID = aaWebAgentKeys.GetValue(regValueName).ToString();
                                break;
                            case "SECONDARYSITEID":
                                aaRegCon.SecondarySiteID = aaWebAgentKeys.GetValue(regValueName).ToString();
                                break;
                            case "SESSIONTIMEOUT":
                                aaRegCon.SessionTimeOut = aaWebAgentKeys.GetValue(regValueName).ToString();
                                break;
                            case "WHITELISTEDIPS":
                                string[] whiteListArray = (string[])aaWebAgentKeys.GetValue(regValueName);
                                for (int i = 0; i < whiteListArray.Length; i++)
                                {
                                    aaRegCon.WhiteListedIPs += whiteListArray[i];
                                }
                                break;
                        }
                    }
                }
                finally
                {
                    if (aaWebAgentKeys != null) aaWebAgentKeys.Dispose();
                }
                if (aaRegCon != null)
                {

                    aaRegCon.RegistryKeyIndex = RegIndex;
                    aaWebAgentRegistryList.Add(aaRegCon);
                    RegIndex += 1;
                }
            }
            webSiteVirtualKeys.Close();
        }

        /// <summary>
        /// Looks for a KeepAliveUrl value, matched in any case, under the AnvilCOM key. It falls
        /// back to the local default URL when either the key or the value is missing.
        /// </summary>
        public static string GetAuthAnvilServiceURL()
        {
            string aaServiceURL = null;
            string strAnvilCOMKey = @"SOFTWARE\IxmeRix\AnvilCOM";
            RegistryKey anvilComKey = Registry.LocalMachine.OpenSubKey(strAnvilCOMKey);
            if (anvilComKey != null)
             {
                 foreach (string subKey in anvilComKey.GetValueNames())
                 {
                     switch (subKey.ToUpper())
                     {
                         case "KEEPALIVEURL":
                             aaServiceURL = anvilComKey.GetValue(subKey).ToString();
                             break;
                     }
                 }
                 anvilComKey.Close();
             }
            if (aaServiceURL == null)
            {
                aaServiceURL = @"http://localhost/AuthAnvil/Sas.asmx";
            }
            return aaServiceURL;
        }

        /// <summary>
        /// Method used to create registry keys for each website using the AA web logon agent
        /// </summary>
        /// <param name="siteKeys">This value is the complete registry object</param>
        public static void CreateWebSiteRegistryKeys(AAlogonRegistryContainer siteKeys)
        {
            // Cuts off the 19-character hive prefix. CreateSubKey then opens the key if it exists,
            // or creates it along with any missing parent keys.
            string keyString = siteKeys.RegistryKeyPath.Substring(19);
            RegistryKey localMachineKey = Registry.LocalMachine;
            RegistryKey siteKey = localMachineKey.CreateSubKey(keyString);
            string[] authedGrps = CreateArrayFromStrings(siteKeys.AuthorizedGroups);
            string[] whiteListIPs = CreateArrayFromStrings(siteKeys.WhiteListedIPs);
            try
            {
                // Each SetValue overwrites that value, and values not written here, such as
                // Enabled, stay as they were. A null ServiceURL, SecondaryServiceURL, SiteID,
                // SecondarySiteID or SessionTimeOut makes SetValue throw, and the finally still
                // closes the key.
                siteKey.SetValue("AuthorizedGroups", authedGrps, RegistryValueKind.MultiString);
                siteKey.SetValue("ServiceUrl", siteKeys.ServiceURL, RegistryValueKind.String);
                siteKey.SetValue("SecondaryServiceUrl", siteKeys.SecondaryServiceURL, RegistryValueKind.String);
                siteKey.SetValue("SiteID", siteKeys.SiteID, RegistryValueKind.String);
                siteKey.SetValue("SecondarySiteID", siteKeys.SecondarySiteID, RegistryValueKind.String);
                siteKey.SetValue("SessionTimeout", siteKeys.SessionTimeOut, RegistryValueKind.String);
                siteKey.SetValue("WhiteListedIps", whiteListIPs, RegistryValueKind.MultiString);
            }
            finally
            {
                siteKey.Close();
            }
        }

        public static void AppendRegistryKeys()
        {

        }

        /// <summary>
        /// Helper method
        /// </summary>
        /// <param name="valueIn">string</param>
        /// <returns>string array</returns>
        private static string[] CreateArrayFromStrings(string valueIn)
        {
            // Splits a ';'-joined string into REG_MULTI_SZ entries that each keep a trailing ';'.
            // For example, "ab;cd;" splits to {"ab","cd",""} and gives {"ab;","cd;"}; pieces of one
            // character or less take no entry, so "ab;cd" and "ab;;cd" give the same.
            string[] valuesOut = null;
            if (valueIn != null)
            {
                string[] tempArray = valueIn.Split(';');
                List<string> keptValues = new List<string>();
                for (int i = 0; i < tempArray.Length; i++)
                {
                    if (tempArray[i].Length > 1)
                    {
                        keptValues.Add(tempArray[i] + ";");
                    }
                }
                valuesOut = keptValues.ToArray();
            }
            else
            {
                // A null input gives one empty entry, while an empty string splits to {""} and
                // gives an empty array.
                valuesOut = new string[1];
                valuesOut[0] = "";
            }
            return valuesOut;
        }

        /// <summary>
        /// Currently 'hard-wired' to delete keys at a particular level in the local machine
        /// </summary>
        /// <param name="regPath">string - the path in the local machine to delete</param>
        public static void DeleteRegistryEntry(string regPath)
        {
            string subKeyValue = regPath.Substring(19);
            RegistryKey localMachineKey = Microsoft.Win32.Registry.LocalMachine;
            string[] pathParts = subKeyValue.Split(@"\".ToCharArray());
            // More than five parts means Config\siteId\child;
            // "SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\1" has five. Child keys are deleted
            // outright, but site keys only lose their values, so any nested child keys survive.
            if (pathParts.Length > 5)
            {
                // DeleteSubKey throws if the child key has subkeys of its own or does not exist.
                localMachineKey.DeleteSubKey(subKeyValue);
            }
            else
            {
                // The key is opened writable, as DeleteValue requires. The key itself remains
                // without values, so Config\1 stays as an empty site key.
                RegistryKey aaConfigKey = localMachineKey.OpenSubKey(subKeyValue, true);
                string[] deleteValues = aaConfigKey.GetValueNames();
                for (int i = 0; i < deleteValues.Length; i++)
                {
                    aaConfigKey.DeleteValue(deleteValues[i]);
                }
                aaConfigKey.Close();
            }
        }
    }
}
