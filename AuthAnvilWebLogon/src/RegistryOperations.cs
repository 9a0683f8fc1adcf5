using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace AuthAnvilWebLogon
{
    /// <summary>
    /// This class contains methods that handle working with Windows registry
    /// for working with Web Logon Agent registry keys
    /// </summary>
    class RegistryOperations
    {
        /// <summary>
        /// Shared by both readers and never reset here. Each container takes the next value, so a
        /// site and its nested directories draw from one sequence that carries on across calls.
        /// </summary>
        static int RegIndex;
        /// <summary>
        /// Rebuilt by each ReadALLAAConfigRegistryKeys call. GetWebsiteVirtualDirectoryKeys appends
        /// to it, so it must be created first.
        /// </summary>
        static List<AAlogonRegistryContainer> aaWebAgentRegistryList;
        /// <summary>
        /// This method parses the Web Logon Agent web site keys in the registry and 
        /// returns all the keys as a list of AAlogonRegistryContainer objects for easy
        /// management and manipulation within the consuming class
        /// </summary>
        /// <param name="aaWebLogonRegistryKeys">A list of AAlogonRegistryContainer objects, one for each Web Logon
        /// Agent web site that was found within the registry</param>
        public static void ReadALLAAConfigRegistryKeys(out List<AAlogonRegistryContainer> aaWebLogonRegistryKeys)
        {
            aaWebAgentRegistryList = new List<AAlogonRegistryContainer>();
            AAlogonRegistryContainer regCtr = null;
            RegistryKey RK = Registry.LocalMachine.OpenSubKey(GlobalConstants.HKLM_SK_AAWEBAGENT_CONFIG);
            // With no Config key the caller gets an empty list, not null.
            if (RK != null)//RegKey missing
            {
                //We need to read each sub-key (at this second tier stored beneath AuthAnvilWebLogon) And it's keys.
                foreach (string subKey in RK.GetSubKeyNames())
                {
                    regCtr = new AAlogonRegistryContainer();
                    using (RegistryKey tmpRK = RK.OpenSubKey(subKey))
                    {
                        regCtr.RegistryKeyPath = tmpRK.Name;
                        foreach (string val in tmpRK.GetValueNames())
                        {
                            // Value names are matched upper-cased, so their case in the registry
                            // does not matter; other names are ignored.
                            switch (val.ToUpper())
                            {
                                case "AUTHORIZEDGROUPS":
                                    // The cast needs a REG_MULTI_SZ value. Entries are joined with
                                    // no separator; entries written by CreateArrayFromStrings
                                    // already end in ';', so {"a;", "b;"} reads back as "a;b;".
                                    string[] buildGroups = (string[])tmpRK.GetValue(val);
                                    for (int i = 0; i < buildGroups.Length; i++)
                                    {
                                        regCtr.AuthorizedGroups = regCtr.AuthorizedGroups + buildGroups[i];
                                    }
                                    break;
                                case "SERVICEURL":
                                    regCtr.ServiceURL = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SECONDARYSERVICEURL":
                                    regCtr.SecondaryServiceURL = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SITEID":
                                    regCtr.SiteID = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SECONDARYSITEID":
                                    regCtr.SecondarySiteID = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SESSIONTIMEOUT":
                                    regCtr.SessionTimeOut = tmpRK.GetValue(val).ToString();
                                    break;
                                case "WHITELISTEDIPS":
                                    string[] buildIps = (string[])tmpRK.GetValue(val);
                                    for (int i = 0; i < buildIps.Length; i++)
                                    {
                                        regCtr.WhiteListedIPs = regCtr.WhiteListedIPs + buildIps[i];
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    if (regCtr != null)
                    {//stash the registry key we need to use later and set the 'index'
                        //so when we need to set the registry it's easy to lookup based on this value
                        //instead of trying to match the actual key path string, which is stored in the registry
                        //and should remain !constant!
                        regCtr.RegistryKeyIndex = RegIndex;
                        // The site is added before its nested directories, so the list runs site,
                        // its directories, next site.
                        aaWebAgentRegistryList.Add(regCtr);
                        RegIndex++;
                        //ok, so now we need to go ahead and read any virtual web directories protected that
                        //are nested below the parent website, we don't want to show this at this time
                        GetWebsiteVirtualDirectoryKeys(regCtr.RegistryKeyPath);
                    }
                }
                RK.Close();
            }
            // The caller receives the same list instance the static field holds.
            aaWebLogonRegistryKeys = aaWebAgentRegistryList;
        }

        /// <summary>
        /// Reads the directory keys one level below a site key with the same value rules as the
        /// site read, and appends them to the shared list with the next indexes.
        /// </summary>
        private static void GetWebsiteVirtualDirectoryKeys(string webSiteKeyToCheck)
        {
            //The first 19 or so characters will throw this off since they are the Key's provider unnecesssary info
            //so we need the substring without this part, just need to look like HKLM/SOFTWARE/... etc
            string regPath = webSiteKeyToCheck.Substring(19);
           
            // RegistryKey.Name starts with "HKEY_LOCAL_MACHINE\", 19 characters; cutting them
            // leaves a path relative to LocalMachine, e.g.
            // "HKEY_LOCAL_MACHINE\SOFTWARE\IxmeRix\..." becomes "SOFTWARE\IxmeRix\...".
            RegistryKey vRK = Registry.LocalMachine.OpenSubKey(regPath);
            AAlogonRegistryContainer subRegCtr = null;
            
                //We need to read each sub-key (at this second tier stored beneath AuthAnvilWebLogon) And it's keys.
                foreach (string subKey in vRK.GetSubKeyNames())
                {
                    subRegCtr = new AAlogonRegistryContainer();
                    using (RegistryKey tmpRK = vRK.OpenSubKey(subKey))
                    {
                        subRegCtr.RegistryKeyPath = tmpRK.Name;
                        foreach (string val in tmpRK.GetValueNames())
                        {
                            switch (val.ToUpper())
                            {
                                case "AUTHORIZEDGROUPS":
                                    string[] buildGroups = (string[])tmpRK.GetValue(val);
                                    for (int i = 0; i < buildGroups.Length; i++)
                                    {
                                        subRegCtr.AuthorizedGroups = subRegCtr.AuthorizedGroups + buildGroups[i];
                                    }
                                    break;
                                case "SERVICEURL":
                                    subRegCtr.ServiceURL = tmpRK.GetValue(val).ToString();
                                    break;
                                    case "SECONDARYSERVICEURL":
                                    subRegCtr.SecondaryServiceURL = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SITEID":
                                    subRegCtr.SiteID = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SECONDARYSITEID":
                                    subRegCtr.SecondarySiteID = tmpRK.GetValue(val).ToString();
                                    break;
                                case "SESSIONTIMEOUT":
                                    subRegCtr.SessionTimeOut = tmpRK.GetValue(val).ToString();
                                    break;
                                case "WHITELISTEDIPS":
                                    string[] buildIps = (string[])tmpRK.GetValue(val);
                                    for (int i = 0; i < buildIps.Length; i++)
                                    {
                                        subRegCtr.WhiteListedIPs = subRegCtr.WhiteListedIPs + buildIps[i];
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    if (subRegCtr != null)
                    {//stash the registry key we need to use later and set the 'index'
                        //so when we need to set the registry it's easy to lookup based on this value
                        //instead of trying to match the actual key path string, which is stored in the registry
                        //and should remain !constant!
                        subRegCtr.RegistryKeyIndex = RegIndex;
                        aaWebAgentRegistryList.Add(subRegCtr);
                        RegIndex++;
                    }
                }
                vRK.Close();
            
        }
        /// <summary>
        /// This method looks up the COM+ URL, and this URL is used for default setup values for 
        /// newly configured web sites
        /// </summary>
        /// <returns></returns>
        public static string GetAuthAnvilServiceURL()
        {
            // Only a KEEPALIVEURL value, in any case, under the AnvilCOM key is used.
            string COMServiceURL = null;

            string serviceRK = "SOFTWARE\\IxmeRix\\AnvilCOM";
            RegistryKey SRK = Registry.LocalMachine.OpenSubKey(serviceRK);
            if (SRK != null)
            {
                foreach (string val in SRK.GetValueNames())
                {
                    switch (val.ToUpper())
                    {
                        case "KEEPALIVEURL":
                            COMServiceURL = SRK.GetValue(val).ToString();
                            break;
                    }
                }
                SRK.Close();
            }
            // Covers both a missing key and a key without that value.
            if (COMServiceURL == null)//didn't find it, so lets use this "general" default that sets our AuthAnvilSAS correctly
            {
                COMServiceURL = "http://localhost/AuthAnvil/SAS.asmx";
            }
            return COMServiceURL;
        }

        /// <summary>
        /// Reads the Universal GUID value that is stored in the HLM section of the registry
        /// </summary>
        /// <returns>A string containing the Universal GUID value</returns>
        public static string ReadGuid()
        {
            // Stays null when the key or the IX value is missing, so callers must handle null.
            string guid = null;

            string guidRK = "SOFTWARE\\IxmeRix\\AuthAnvilWebLogon";
            RegistryKey RK = Registry.LocalMachine.OpenSubKey(guidRK);
            if (RK != null)
            {
                foreach (string val in RK.GetValueNames())
                {
                    switch (val.ToUpper())
                    {
                        case "IX":
                            guid = RK.GetValue(val).ToString();
                            break;
                        default:
                            break;
                    }
                }
                RK.Close();
            }
            return guid;
        }
        /// <summary>
        /// This method sets registry keys for in new web site sub-key values if there isn't already registry keys
        /// established for the virtual directory if specified.
        /// </summary>
        /// <param name="siteKeys">The website's registry keys (siteID, access groups, white listed ip addresses, enabled, serviceurl, and session time outs</param>
        public static void CreateWebSiteRegistryKeys(AAlogonRegistryContainer siteKeys)
        {
            //The first 19 or so characters will throw this off since they are the Key's provider unnecesssary info
            //so we need the substring without this part, just need to look like HKLM/SOFTWARE/... etc
            string regPath = siteKeys.RegistryKeyPath.Substring(19);
            // The path has had its 19-character hive prefix cut, so it is created relative to
            // LocalMachine.
            RegistryKey RK = Registry.LocalMachine;
            
                // CreateSubKey opens the key if it already exists, so these four values overwrite
                // earlier ones; other values on the key are left as they are.
                RegistryKey siteKeyRoot = RK.CreateSubKey(regPath);
                //Gather our multi string values, comes into the lib as delimited, we need an array
                string[] accessGrps = CreateArrayFromStrings(siteKeys.AuthorizedGroups);
                // A null field becomes one empty entry rather than a missing value.
                string[] wlistIp = CreateArrayFromStrings(siteKeys.WhiteListedIPs);

                try
                {
                    siteKeyRoot.SetValue(GlobalConstants.REGVALNAME_AUTHORIZEDGROUPS, accessGrps, RegistryValueKind.MultiString);
                    siteKeyRoot.SetValue(GlobalConstants.REGVALNAME_SERVICEURL, siteKeys.ServiceURL, RegistryValueKind.String);
                    siteKeyRoot.SetValue(GlobalConstants.REGVALNAME_SESSIONTIEMOUT, siteKeys.SessionTimeOut, RegistryValueKind.String);
                    siteKeyRoot.SetValue(GlobalConstants.REGVALNAME_WHITELISTEDIPS, wlistIp, RegistryValueKind.MultiString);
                }
                finally
                {
                    siteKeyRoot.Close();
                }
            
        }

        public static void AppendRegistryKeys()
        {
        }

        /// <summary>
        /// This method takes the input value from the WLA value as a ';' delimited string
        /// and then breaks each part into it's own seperate array, concantenated with the semi colon delimiter
        /// since this is how Windows requires all multi string type regsitry keys to be formatted.
        /// </summary>
        /// <param name="valueIn">Ex: aString;bString;cString;</param>
        /// <returns></returns>
        private static string[] CreateArrayFromStrings(string valueIn)
        {
            string[] multiString = null;
            if (valueIn != null)
            {
                string[] parsedMulti = valueIn.Split(";".ToCharArray());
                // Only kept parts take an entry: "a1;b2;", "a1;b2" and "a1;;b2" all yield
                // {"a1;", "b2;"}.
                List<string> keptParts = new List<string>();
                
                for (int i = 0; i < parsedMulti.Length; i++ )
                {
                    // Parts of one character or less are not copied; each kept part gets its ';'
                    // back.
                    if(parsedMulti[i].Length > 1)
                    keptParts.Add(parsedMulti[i]+";");
                }
                multiString = keptParts.ToArray();
            }
            else
            {
                // Null input gives one empty string so a multi-string value can still be written.
                multiString = new string[1];

                multiString[0] = "";
            }
            return multiString;
        }
        /// <summary>
        /// This method will delete a registry key, or the values of a registry key, at the path specified.
        /// </summary>
        /// <param name="regPath">The full key path to the target registry key</param>
        public static void DeleteRegistryEntry(string regPath)
        {
            //The first 19 or so characters will throw this off since they are the Key's provider unnecesssary info
            //so we need the substring without this part, just need to look like HKLM/SOFTWARE/... etc
            string findPath = regPath.Substring(19);
            RegistryKey RK = Registry.LocalMachine;
            // Counted after the hive prefix is cut: a site key
            // SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config\<site> has 5 segments, a directory key
            // below it has 6.
            string[] pathParts = findPath.Split("\\".ToCharArray());
            if (pathParts.Length > 5)//delete the root key path. (no more protected web directories)
            {
                // DeleteSubKey throws if the key still has subkeys.
                RK.DeleteSubKey(findPath);
            }
            else//Or just delete the values but leave the root key path (still applications in this directory protected by logon agent)
            {
                // A site key keeps its key and subkeys, so only its values are removed; opened
                // writable because DeleteValue needs it.
                RegistryKey siteKey = RK.OpenSubKey(findPath, true);
                string[] valueNames = siteKey.GetValueNames();
                for (int i = 0; i < valueNames.Length; i++)
                {
                    siteKey.DeleteValue(valueNames[i]);
                }
                siteKey.Close();
            }
        }

        /// <summary>
        /// This method will write the impersonation user name and the encrypted
        /// password to the registry
        /// </summary>
        /// <param name="userName">The impersonation user name</param>
        /// <param name="encPassword">The encrypted impersonation password</param>
        public static void CreateImpUserRegistryKeys(string userName, byte[] encPassword)
        {
            // Same key as HKLM_IMPERSONATEUSER_KEY, since registry paths ignore case. CreateSubKey
            // creates it or opens the existing one, and both values are replaced.
            string aaImpKey = "Software\\IxmeRix\\AuthAnvilWebLogon";
            RegistryKey RK = Registry.LocalMachine;

            RegistryKey subKeyRoot = RK.CreateSubKey(aaImpKey);
            
            subKeyRoot.SetValue(GlobalConstants.REGVALNAME_IMPERSONATEUSERNAME, userName, RegistryValueKind.String);
            // Stored as REG_BINARY; ReadImpUserRegKeys casts it back to byte[].
            subKeyRoot.SetValue(GlobalConstants.REGVALNAME_IMPERSONATEUSERPASSWORD, encPassword, RegistryValueKind.Binary);
            subKeyRoot.Close();
        }
        /// <summary>
        /// This method will read the configured impersonation values
        /// stored in the registry from the setup configuration portion of 
        /// the GUI configuration utility
        /// </summary>
        /// <returns>a string AAImpersonationContainment object representing the values stored in the registry</returns>
        public static AAImpersonationContainer ReadImpUserRegKeys()
        {
            AAImpersonationContainer regCtr = null;

            RegistryKey RK = Registry.LocalMachine.OpenSubKey(GlobalConstants.HKLM_IMPERSONATEUSER_KEY);
            // Always returns a container; fields keep their defaults when the key or a value is
            // missing.
            regCtr = new AAImpersonationContainer();
            
            if (RK != null)//RegKey missing
            {
                
                foreach (string val in RK.GetValueNames())
                {
                    switch (val.ToUpper())
                    {
                        // Labels match REGVALNAME_IMPERSONATEUSERNAME and
                        // REGVALNAME_IMPERSONATEUSERPASSWORD; change both together.
                        case "IMPU":
                            regCtr.UserName = RK.GetValue(val).ToString();
                            break;
                        case "IMPP":
                            regCtr.UserPass = (byte[])RK.GetValue(val);
                            break;
                    }
                }
                RK.Close();
            }
            return regCtr;
        }
    }
}
