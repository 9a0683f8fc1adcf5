/*
 * Reads and edits IIS configuration through Microsoft.Web.Administration. The Get methods list
 * sites, a site's applications, and an application's virtual directories as ArrayLists of info
 * objects. The index fields in those objects are positions that the int overloads accept back as
 * arguments. The Set and Remove methods allow a DLL in the server-level ISAPI/CGI restriction list
 * and add or remove a named handler mapping, finding existing entries through FindElement. Each
 * public method opens and disposes its own ServerManager, so no state is shared between calls.
 * Failures never propagate: readers return null or a short list, and writers return false.
 */
namespace IxmeRix.Tools.IIS7
{
    using System;
    using System.Collections;
    using Microsoft.Web.Administration;

    class IIS7_Operations
    {
        /// <summary>
        /// This method retrieves the IIS Websites
        /// </summary>
        /// <returns ArrayList>IIS Website information</returns>
        public static ArrayList GetSiteList()
        {
            string error;
            return GetSiteList(out error);
        }

        /// <summary>
        /// As GetSiteList(); error hands out the message of the exception that ended the read, or
        /// null.
        /// </summary>
        public static ArrayList GetSiteList(out string error)
        {
            // Cleared first, so a read that completes hands out null.
            error = null;
            SiteInfo site = null;
            // Stays null if creating ServerManager or reading Sites throws; that is how callers
            // see a failure before any site was read.
            ArrayList siteCollection = null;

            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                siteCollection = new ArrayList();
                for (int i = 0; i < siteCol.Count; i++)
                {
                    // SiteIndex is the loop position in Sites, not the IIS Id. Sites with Ids 1, 2
                    // and 5 get indexes 0, 1 and 2, and it is this index that the int overloads
                    // below expect.
                    site = new SiteInfo();
                    //Get site name
                    site.SiteName = siteCol[i].Name;
                    //Get site id
                    site.SiteID = siteCol[i].Id;
                    //Get site index
                    site.SiteIndex = i;

                    siteCollection.Add(site);
                }
            }
            catch (Exception TempEx)
            {
                // The caller sees a null result, or a list cut short partway through, and the
                // message.
                error = TempEx.Message;
            }
            finally
            {
                // Disposed in finally, so the ServerManager is released whether the loop ends
                // normally or by an exception.
                if (serverManager != null) serverManager.Dispose();
            }

            return siteCollection;
        }

        /// <summary>
        /// Lists the applications of the site at position iisSiteID in Sites. The int is used as a
        /// position, as in SiteInfo.SiteIndex, and is not matched against a site's Id. Each entry
        /// records its position, path, pool name and IsLocallyStored flag.
        /// </summary>
        public static ArrayList GetApplicationList(int iisSiteID)
        {
            ArrayList applicationCollection = null;
            SiteApplicationInfo applicationInfo = null;

            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                
                applicationCollection = new ArrayList();
                
                // Count is re-read through siteCol[iisSiteID] on every pass. An index outside
                // Sites throws on the first check, so the method returns the empty list created
                // just above.
                for (int i = 0; i < siteCol[iisSiteID].Applications.Count; i++)
                {
                    // ApplicationIndex is the position within this site's Applications, and is
                    // what GetVirtualDirectoryList takes as iisApplicationIndex.
                    applicationInfo = new SiteApplicationInfo();
                    //Get application virtual path
                    applicationInfo.ApplicationIndex = i;

                    applicationInfo.ApplicationPath = siteCol[iisSiteID].Applications[i].Path;
                    //Get Application Name
                    applicationInfo.ApplicationPoolName = siteCol[iisSiteID].Applications[i].ApplicationPoolName;
                    //Ger IsLocallyStored
                    applicationInfo.IsLocallyStored = siteCol[iisSiteID].Applications[i].IsLocallyStored;


                    applicationCollection.Add(applicationInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            // Exceptions are dropped without a message. Null means ServerManager or Sites could
            // not be obtained. An empty list means the site lookup failed or the site has no
            // applications. A shorter list means a read failed partway.
            return applicationCollection;
        }
   
        /// <summary>
        /// Same as the int overload, but finds the site by name through the Sites string indexer. A
        /// name that matches no site ends the first pass in an exception and returns an empty list.
        /// </summary>
        public static ArrayList GetApplicationList(string iisSiteName)
        {
            ArrayList applicationCollection = null;
            SiteApplicationInfo applicationInfo = null;
            
            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                
                applicationCollection = new ArrayList();
                for (int i = 0; i < siteCol[iisSiteName].Applications.Count; i++)
                {
                    applicationInfo = new SiteApplicationInfo();
                    //Get application virtual path
                    applicationInfo.ApplicationIndex = i;
                    applicationInfo.ApplicationPath = siteCol[iisSiteName].Applications[i].Path;
                    applicationInfo.ApplicationPoolName = siteCol[iisSiteName].Applications[i].ApplicationPoolName;
                    applicationInfo.IsLocallyStored = siteCol[iisSiteName].Applications[i].IsLocallyStored;


                    applicationCollection.Add(applicationInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }

            return applicationCollection;
        
        }

       
        /// <summary>
        /// Retrieves all of the website's registered virtual directories using the Site's index as well as the selected websites inner
        /// application index
        /// </summary>
        /// <param name="iisSiteIndex">The Site's index</param>
        /// <param name="iisApplicationIndex">The selected website application's index</param>
        /// <returns>ArrayList containing all of the registered virtual directories</returns>
        public static ArrayList GetVirtualDirectoryList(int iisSiteIndex, int iisApplicationIndex)
        {
            // Both arguments are positions: SiteInfo.SiteIndex and
            // SiteApplicationInfo.ApplicationIndex. Failures follow the GetApplicationList
            // pattern, giving a null, empty or partial list and never an exception.
            ArrayList virtualDirectoryCollection = null;
            SiteVirtualDirectoryInfo virtualDirectoryInfo = null;
            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                
                virtualDirectoryCollection = new ArrayList();
                for (int i = 0; i < siteCol[iisSiteIndex].Applications[iisApplicationIndex].VirtualDirectories.Count; i++)
                {
                    // VirtualDirectoryIndex is the position within the application's
                    // VirtualDirectories. Path is relative to the application, and PhysicalPath is
                    // the folder it maps to.
                    virtualDirectoryInfo = new SiteVirtualDirectoryInfo();
                    //Get virtual directory path

                    virtualDirectoryInfo.VirtualDirectoryIndex = i;
                    virtualDirectoryInfo.VirtualDirectoryPath = siteCol[iisSiteIndex].Applications[iisApplicationIndex].VirtualDirectories[i].Path;
                    //Get virtual directory physical Path
                    virtualDirectoryInfo.VirtualDirectoryPhysicalPath = siteCol[iisSiteIndex].Applications[iisApplicationIndex].VirtualDirectories[i].PhysicalPath;
                    virtualDirectoryInfo.IsLocallyStored = siteCol[iisSiteIndex].Applications[iisApplicationIndex].VirtualDirectories[i].IsLocallyStored;

                    virtualDirectoryCollection.Add(virtualDirectoryInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return virtualDirectoryCollection;
        }

        /// <summary>
        /// Finds the site by position and the application by its virtual path through the
        /// Applications string indexer, for example "/" for the site's root application. A path
        /// that matches no application leaves an empty list.
        /// </summary>
        public static ArrayList GetVirtualDirectoryList(int iisSiteIndex, string iisApplicationPath)
        {
            ArrayList virtualDirectoryCollection = null;
            SiteVirtualDirectoryInfo virtualDirectoryInfo = null;
            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                virtualDirectoryCollection = new ArrayList();
                for (int i = 0; i < siteCol[iisSiteIndex].Applications[iisApplicationPath].VirtualDirectories.Count; i++)
                {
                    virtualDirectoryInfo = new SiteVirtualDirectoryInfo();
                    //Get virtual directory path
                    virtualDirectoryInfo.VirtualDirectoryIndex = i;
                    virtualDirectoryInfo.VirtualDirectoryPath = siteCol[iisSiteIndex].Applications[iisApplicationPath].VirtualDirectories[i].Path;
                    //Get virtual directory physical Path
                    virtualDirectoryInfo.VirtualDirectoryPhysicalPath = siteCol[iisSiteIndex].Applications[iisApplicationPath].VirtualDirectories[i].PhysicalPath;
                    virtualDirectoryInfo.IsLocallyStored = siteCol[iisSiteIndex].Applications[iisApplicationPath].VirtualDirectories[i].IsLocallyStored;


                    virtualDirectoryCollection.Add(virtualDirectoryInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return virtualDirectoryCollection;        
        }

        /// <summary>
        /// Finds the site by name and the application by path. Both lookups must match, or the
        /// first pass fails and an empty list is returned.
        /// </summary>
        public static ArrayList GetVirtualDirectoryList(string iisSiteName, string iisApplicationPath)
        {
            ArrayList virtualDirectoryCollection = null;
            SiteVirtualDirectoryInfo virtualDirectoryInfo = null;
            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                virtualDirectoryCollection = new ArrayList();
                for (int i = 0; i < siteCol[iisSiteName].Applications[iisApplicationPath].VirtualDirectories.Count; i++)
                {
                    virtualDirectoryInfo = new SiteVirtualDirectoryInfo();
                    //Get virtual directory path
                    virtualDirectoryInfo.VirtualDirectoryIndex = i;
                    virtualDirectoryInfo.VirtualDirectoryPath = siteCol[iisSiteName].Applications[iisApplicationPath].VirtualDirectories[i].Path;
                    //Get virtual directory physical Path
                    virtualDirectoryInfo.VirtualDirectoryPhysicalPath = siteCol[iisSiteName].Applications[iisApplicationPath].VirtualDirectories[i].PhysicalPath;
                    virtualDirectoryInfo.IsLocallyStored = siteCol[iisSiteName].Applications[iisApplicationPath].VirtualDirectories[i].IsLocallyStored;


                    virtualDirectoryCollection.Add(virtualDirectoryInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return virtualDirectoryCollection;
        }

        /// <summary>
        /// Finds the site by name and the application by its position in that site's Applications.
        /// </summary>
        public static ArrayList GetVirtualDirectoryList(string iisSiteName, int iisApplicationIndex)
        {
            ArrayList virtualDirectoryCollection = null;
            SiteVirtualDirectoryInfo virtualDirectoryInfo = null;
            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                SiteCollection siteCol = serverManager.Sites;
                virtualDirectoryCollection = new ArrayList();
                for (int i = 0; i < siteCol[iisSiteName].Applications[iisApplicationIndex].VirtualDirectories.Count; i++)
                {
                    virtualDirectoryInfo = new SiteVirtualDirectoryInfo();
                    //Get virtual directory path
                    virtualDirectoryInfo.VirtualDirectoryIndex = i;
                    virtualDirectoryInfo.VirtualDirectoryPath = siteCol[iisSiteName].Applications[iisApplicationIndex].VirtualDirectories[i].Path;
                    //Get virtual directory physical Path
                    virtualDirectoryInfo.VirtualDirectoryPhysicalPath = siteCol[iisSiteName].Applications[iisApplicationIndex].VirtualDirectories[i].PhysicalPath;
                    virtualDirectoryInfo.IsLocallyStored = siteCol[iisSiteName].Applications[iisApplicationIndex].VirtualDirectories[i].IsLocallyStored;


                    virtualDirectoryCollection.Add(virtualDirectoryInfo);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return virtualDirectoryCollection;
        }

        /// <summary>
        /// Sets the IsAPICgiRestriction to "Allowed"
        /// </summary>
        /// <param name="pathToDLL">The server's full physical path to the AA Web.dll</param>
        /// <returns>boolean determining the success or lack there of.</returns>
        public static bool SetIsapiCgiRestrictionToAllowed(string pathToDLL)
        {
            // Stays false unless CommitChanges returns without throwing.
            bool returnState = false;

            ServerManager serverManager = null;
            try
            {
                serverManager = new ServerManager();
                // The restriction list lives in server-level applicationHost configuration, not in
                // a site's web configuration, so the change applies to the whole server.
                Configuration config = serverManager.GetApplicationHostConfiguration();
                
                ConfigurationSection restrictionSection = config.GetSection("system.webServer/security/isapiCgiRestriction");
                ConfigurationElementCollection restrictions = restrictionSection.GetCollection();

                // An entry already listed for the same path is set to allowed; otherwise a new
                // entry is added.
                ConfigurationElement addElement = FindElement(restrictions, "add", "path", pathToDLL);
                // FindElement compares the path ignoring case, so C:\Dir\a.dll and c:\dir\A.DLL
                // count as one entry. For an existing entry only the allowed flag changes; its
                // groupId and description stay as they were.
                if (addElement != null)
                {
                    addElement["allowed"] = true;
                }
                else
                {
                    // A new entry also gets fixed groupId and description values that label it in
                    // the restriction list.
                    addElement = restrictions.CreateElement("add");
                    addElement["path"] = pathToDLL;
                    addElement["allowed"] = true;
                    addElement["groupId"] = "AuthAnvil";
                    addElement["description"] = "AuthAnvilWebLogon";
                    restrictions.Add(addElement);
                }
                // Commit to configuration file
                serverManager.CommitChanges();
                // Also true when a matching entry already existed, since CommitChanges still runs
                // after allowed is set.
                returnState = true;
            }
            catch (Exception)
            {
                returnState = false;
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return returnState;
        }

        /// <summary>
        /// Adds the web logon handler mapping to the root of the given website
        /// </summary>
        /// <param name="iisSiteName">The website name we're going to use</param>
        /// <param name="pathToDLL">The server's full physical path to the AA Web.dll</param>
        /// <returns>boolean determining the success or lack there of.</returns>
        public static bool SetWebLogonHandlerMapping(string iisSiteName, string pathToDLL)
        {
            // A null virtual path makes the overload below edit the site's root configuration.
            return SetWebLogonHandlerMapping(iisSiteName, null, pathToDLL);
        }
   
        /// <summary>
        /// Adds the handler mapping at the site root, or at iisVirtualPath under it such as "/app".
        /// Returns true after a successful commit, including when the mapping is already present,
        /// and false on any exception.
        /// </summary>
        public static bool SetWebLogonHandlerMapping(string iisSiteName, string iisVirtualPath, string pathToDLL)
        {
            bool returnState = false;

            ServerManager serverManager = null;
            try
            {
                Configuration config;
                serverManager = new ServerManager();
                // With a path, GetWebConfiguration opens the configuration for that location
                // inside the site; without one, it opens the site root.
                if (iisVirtualPath != null)
                {
                    config = serverManager.GetWebConfiguration(iisSiteName, iisVirtualPath);

                }
                else
                {
                    config = serverManager.GetWebConfiguration(iisSiteName);
                }

                ConfigurationSection handlersSection = config.GetSection("system.webServer/handlers");
                ConfigurationElementCollection handlers = handlersSection.GetCollection();

                // Path "*" and verb "*" send every request at this level through the ISAPI DLL.
                // requireAccess "None" lets it run without script or execute permission. A
                // mapping already there under this name is left in place and counts as success.
                if (FindElement(handlers, "add", "name", "AuthAnvilWebLogon") == null)
                {
                    ConfigurationElement addElement = handlers.CreateElement("add");
                    addElement["name"] = "AuthAnvilWebLogon";
                    addElement["path"] = "*";
                    addElement["verb"] = "*";
                    addElement["modules"] = "IsapiModule";
                    addElement["scriptProcessor"] = pathToDLL;
                    addElement["requireAccess"] = "None";
                    // Handlers are matched in list order, so inserting at 0 makes this mapping take
                    // precedence over every inherited mapping.
                    handlers.AddAt(0,addElement);
                }
                
                // Commit to configuration file
                serverManager.CommitChanges();
                returnState = true;
            }
            catch(Exception)
            {
                returnState = false;
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return returnState;
        }

        /// <summary>
        /// Removes the mapping from the site's root configuration by passing a null virtual path.
        /// </summary>
        public static bool RemoveWebLogonHandlerMapping(string iisSiteName)
        {
            return RemoveWebLogonHandlerMapping(iisSiteName, null);
        }

        /// <summary>
        /// Unlike SetWebLogonHandlerMapping, this returns false when no mapping of that name is
        /// present, so false means either nothing to remove or a failure.
        /// </summary>
        public static bool RemoveWebLogonHandlerMapping(string iisSiteName, string iisVirtualPath)
        {
            bool returnValue = false;
            ServerManager serverManager = null;
            try
            {
                Configuration config;
                serverManager = new ServerManager();
                if (iisVirtualPath != null)
                {
                    config = serverManager.GetWebConfiguration(iisSiteName, iisVirtualPath);
                }
                else
                {
                    config = serverManager.GetWebConfiguration(iisSiteName);
                }

                ConfigurationSection handlersSection = config.GetSection("system.webServer/handlers");
                ConfigurationElementCollection handlers = handlersSection.GetCollection();
                // FindElement returns only the first match, so if the name appears more than once,
                // a single call removes one entry.
                ConfigurationElement removeElement = FindElement(handlers, "add",
                "name", "AuthAnvilWebLogon");
                if (removeElement != null)
                {
                    handlers.Remove(removeElement);
                    // Commit to configuration file
                    serverManager.CommitChanges();
                    returnValue = true;
                }
                else
                {
                    returnValue = false;
                }
            }
            catch (Exception)
            {
                returnValue = false;
            }
            finally
            {
                if (serverManager != null) serverManager.Dispose();
            }
            return returnValue;           
        }

        /// <summary>
        /// Returns the first element whose tag equals elementTagName and whose attributes match
        /// every pair in keyValues, laid out as name, value, name, value. Tag and values both
        /// compare ordinally, ignoring case. keyValues needs an even length, because keyValues[i +
        /// 1] is read for each name. With no pairs, the first element with the tag is returned; if
        /// nothing matches, the result is null.
        /// </summary>
        private static ConfigurationElement FindElement(ConfigurationElementCollection collection, string elementTagName, params string[] keyValues)
        {
            foreach (ConfigurationElement element in collection)
            {
                if (String.Equals(element.ElementTagName, elementTagName, StringComparison.OrdinalIgnoreCase))
                {
                    bool matches = true;

                    for (int i = 0; i < keyValues.Length; i += 2)
                    {
                        object o = element.GetAttributeValue(keyValues[i]);
                        string value = null;
                        if (o != null)
                        {
                            // Values are compared as text: a bool attribute holding true gives
                            // "True", which matches an expected "true" here.
                            value = o.ToString();
                        }

                        // A missing attribute value stays null and equals only a null expected
                        // value, since String.Equals treats two nulls as equal.
                        if (!String.Equals(value, keyValues[i + 1], StringComparison.OrdinalIgnoreCase))
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {
                        return element;
                    }
                }
            }
            return null;
        }
    }
}
