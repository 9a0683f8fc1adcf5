/*
 * Queries the directory for domain names and security group account names, and the local computer
 * for its group names, returning each set as an ArrayList of strings. The two public domain
 * methods only forward to private workers. Each call runs a fresh search and keeps no state
 * between calls. The domain listing swallows all errors and returns what it gathered, while both
 * group listings let directory errors reach the caller.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.DirectoryServices;

namespace AuthAnvilConfiguration
{
    class DomainUserGroups
    {
        /// <summary>
        /// Public method used to retreive the available domains in the system
        /// from the LDAP://RootDSE
        /// </summary>
        public ArrayList GetVisibleDomains()
        {
            return GetDomainList();
        }

        public ArrayList GetDomainSecurityGroupsList()
        {
            return GetSecurityDomainGroups();
        }

        private ArrayList GetDomainList()
        {
            ArrayList populatedDomains = new ArrayList();
            DirectoryEntry rootDse = null;
            DirectorySearcher searcher = null;
            SearchResultCollection allDomains = null;
            // Any failure in binding or searching is swallowed, so callers get an empty or partial
            // list instead of an exception.
            try
            {
                rootDse = new DirectoryEntry("LDAP://");
                // With no search root, DirectorySearcher searches the domain of the current user's
                // context, so only domain objects found there are returned.
                searcher = new DirectorySearcher("objectCategory=Domain");
                allDomains = searcher.FindAll();
                foreach (SearchResult searchResult in allDomains)
                {
                    ResultPropertyCollection rpc = searchResult.Properties;
                    // The name attribute can hold several values, and each one becomes its own
                    // entry.
                    foreach (object domainNames in rpc["name"])
                    {
                        populatedDomains.Add(domainNames.ToString());
                    }
                }                
            }
            catch (Exception) { }
            finally
            {
                if (allDomains != null) allDomains.Dispose();
                if (searcher != null) searcher.Dispose();
                if (rootDse != null) rootDse.Dispose();
            }
            return populatedDomains;
        }

        public ArrayList getLocalGroups()
        {
            ArrayList listOfGroups = new ArrayList();
            // The WinNT provider lists more than groups among the computer's children, so they are
            // filtered by schema class below.
            DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",Computer");
            foreach (DirectoryEntry group in localMachine.Children)
            {
                if (group.SchemaClassName == "Group")
                {
                    listOfGroups.Add(group.Properties["Name"][0].ToString());
                }
                // Every enumerated child is disposed, whether or not it was a group.
                group.Dispose();
            }
            localMachine.Dispose();
            return listOfGroups;
        }
        

        /// <summary>
        /// Method to get domain groups from currently visible domains
        /// Only SECURITY groups are visible, distribution groups ARE NOT
        /// Details on how to perform this query can be found at
        /// http://msdn.microsoft.com/en-us/library/ms677921(VS.85).aspx
        /// </summary>
        private ArrayList GetSecurityDomainGroups()
        {
            ArrayList allGroups = new ArrayList();
            DirectorySearcher searchGroups = new DirectorySearcher("(objectCategory=group)");
            int flags = Int32.MinValue;
            // Int32.MinValue has only the high bit set, the security-enabled flag of groupType,
            // and rule 1.2.840.113556.1.4.804 matches when any of the given bits is set, so only
            // groups with that bit pass.
            string strFilter = "(&(objectCategory=group)(groupType:1.2.840.113556.1.4.804:="+ flags.ToString() + "))";
            searchGroups.Filter = strFilter;
            using (searchGroups)
            using (SearchResultCollection results = searchGroups.FindAll())
            {
                foreach (SearchResult searchResult in results)
                {
                    ResultPropertyCollection rpc = searchResult.Properties;
                    foreach (object distinguishedName in rpc["distinguishedname"])
                    {
                        // Each result is bound again by its distinguished name to read
                        // sAMAccountName, which costs one extra directory bind per group.
                        using (DirectoryEntry group = new DirectoryEntry("LDAP://" + distinguishedName))
                        {
                            PropertyCollection properties = group.Properties;

                            object sAMAccountName = properties["sAMAccountName"].Value;
                            // Groups that lack the attribute are left out rather than added as
                            // empty strings.
                            if (sAMAccountName != null)
                            {
                                allGroups.Add(sAMAccountName.ToString());
                            }
                        }
                    }
                }
            }
            return allGroups;
             
        }
    }
}
