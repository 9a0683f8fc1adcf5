using System;
using System.Management;
using System.Collections;
using System.DirectoryServices;
using System.Collections.Specialized;
using System.Text;

namespace AuthAnvilWebLogon
{
	/// <summary>
	/// Reads directory domains and groups over LDAP, local groups over WinNT, and the machine's own
	/// domain over WMI.
	/// </summary>
	internal class DomainUserGroups
	{
		public DomainUserGroups()
		{
		}

		// PUBLIC METHODS

		// 1) List Domains the logged in user can access
		public ArrayList GetVisibleDomains()
		{
			return GetDomainList();
		}
		// 2) List Security Groups in the domain
		public ArrayList GetDomainSecurityGroupsList()
		{
			return GetSecurityDomainGroups();
		}
		// 3) Get the domain from a machine perspective.

		public string GetMachineDomain()
		{
			string machineName = System.Environment.MachineName;
			string domainToReturn = null;
			string ipath = "Win32_ComputerSystem.Name='" + machineName + "'";
			using (ManagementObject m = new ManagementObject(ipath))
			{
				m.Get();
				// Get() loads the object's properties before the domain value is read.
				domainToReturn = m["domain"].ToString();
			}
			return domainToReturn;
		}
				
		// PRIVATE METHODS

		// 1) return the list of visible parent domains
		private ArrayList GetDomainList()
		{
			ArrayList arryDomainList = null;
			bool exceptionCreated = false;
			
			// Any error, including a name too short to parse, returns null instead of a partial
			// list; an empty list means no domains were found.
			try
			{
				arryDomainList = new ArrayList(); 
				
				DirectoryEntry existence = new DirectoryEntry("LDAP://");
				
				DirectorySearcher discoveredEntity = new DirectorySearcher("objectCategory=Domain");

				using (SearchResultCollection results = discoveredEntity.FindAll())
				{
					foreach(SearchResult resultingItem in results)
					{
						ResultPropertyCollection rpc = resultingItem.Properties;
						
						foreach(Object rawAdsDomainName in rpc["adspath"])
						{
							arryDomainList.Add(CreateValidDomainName(rawAdsDomainName.ToString()));
						}
					}
				}
			}
			catch
			{
				arryDomainList = null;
				exceptionCreated = true;
			}

			if (exceptionCreated)
				return null;
			else
				return arryDomainList;
			
		}

		private string CreateValidDomainName(string rawAdsDomainName)
		{
			string strTrimEnd = rawAdsDomainName.Substring(7); // need to cut off the "LDAP://" in the string
			string [] strRings = strTrimEnd.Split(new char[]{','});
			string lft = strRings[0].Substring(3);
			string rgt = strRings[1].Substring(3);
			
			string strValidDomainName = lft+"."+rgt;
			// A name of three or more components, as "DC=corp,DC=example,DC=com", keeps them all.
			for (int i = 2; i < strRings.Length; i++)
				strValidDomainName = strValidDomainName + "." + strRings[i].Substring(3);

			return strValidDomainName;
		}

		// 2) return the list of groups defined on the local machine
			
		public ArrayList getLocalGroups()
		{
			ArrayList groupList = new ArrayList();

			DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + System.Environment.MachineName + ",Computer");
			string schemaClassName;
					  
			foreach (DirectoryEntry child in localMachine.Children)
			{
				schemaClassName = child.SchemaClassName;                    
				
				// Children also include users and services; only entries of schema class Group are
				// kept.
				if(schemaClassName == "Group")
				{
					groupList.Add(child.Properties["Name"][0].ToString());
				}						
			}

			return groupList;

		}

		// create a list of active directory groups that belong to the server's domain
		private ArrayList GetSecurityDomainGroups() 
		{
			ArrayList arrADGroups = null;
			bool exceptionCreated = false;
			
			try
			{
				arrADGroups = new ArrayList(); 
				
				DirectorySearcher srcADGroups = new DirectorySearcher("(objectCategory=group)");				
				// The unchecked cast gives -2147483648, the signed form of groupType's
				// security-enabled bit; the bitwise match rule keeps groups with that bit set.
				int groupFilter = unchecked((int)0x80000000);
				string strfltGroup = "(&(objectCategory=group)(groupType:1.2.840.113556.1.4.804:=" + groupFilter.ToString() + "))";

				srcADGroups.Filter = strfltGroup;

				using (SearchResultCollection adresults = srcADGroups.FindAll())
				{
					foreach(SearchResult rawADGroupData in adresults)
					{
						ResultPropertyCollection srpc = rawADGroupData.Properties;
						
						foreach(Object rawADGroupDN in srpc["distinguishedname"])
						{
							// Each group is bound by its distinguished name to read sAMAccountName;
							// groups without one are skipped.
							using (DirectoryEntry adGroupObjectDN = new DirectoryEntry("LDAP://"+rawADGroupDN))
							{
								PropertyCollection pc1 = adGroupObjectDN.Properties;

								Object objValue1 = pc1["sAMAccountName"].Value;
								if(objValue1 != null)
								{
									arrADGroups.Add( objValue1.ToString() );
								}
							}
						}
					}
				}
				
			}
				
			catch
			{
				arrADGroups = null;
				exceptionCreated = true;
			}

			if (exceptionCreated)
				return null;
			else
				return arrADGroups;
				
		}



		// receive a list of users who are the member of specific group in the domain
		public StringCollection GetGroupMembers(string strDomain, string strGroup)
		{
			StringCollection arrADGroups = new StringCollection();

			// Errors are swallowed, so the caller gets the names collected so far, possibly none,
			// never null.
			try
			{
				DirectoryEntry esstrDomain = new DirectoryEntry("LDAP://DC="+ strDomain + ",DC=com");
				// The search runs in that domain. Escaping makes characters such as * match
				// literally instead of acting as wildcards.
				DirectorySearcher srcADGroups = new DirectorySearcher(esstrDomain, "(CN=" + EscapeLdapFilterValue(strGroup) + ")");

				using (SearchResultCollection adresults = srcADGroups.FindAll())
				{
					foreach(SearchResult rawADGroupData in adresults)
					{
						ResultPropertyCollection srpc = rawADGroupData.Properties;
						
						foreach(Object rawADGroupDN in srpc["member"])
						{
							using (DirectoryEntry adGroupObjectDN = new DirectoryEntry("LDAP://"+rawADGroupDN))
							{
								PropertyCollection pc1 = adGroupObjectDN.Properties;

								Object objValue1 = pc1["sAMAccountName"].Value;
								if(objValue1 != null)
								{
									arrADGroups.Add( objValue1.ToString() );
								}
							}
						}
					}
				}
				
			}
				
			catch
			{
			}

			return arrADGroups;			



		}

		// escapes the characters that have a special meaning in an LDAP search filter
		private static string EscapeLdapFilterValue(string value)
		{
			if (value == null)
				return value;

			StringBuilder escaped = new StringBuilder();
			foreach (char c in value)
			{
				switch (c)
				{
					// Each special character becomes a backslash and its two-digit hex code, so
					// "a*b" becomes "a\2ab".
					case '\\': escaped.Append("\\5c"); break;
					case '*': escaped.Append("\\2a"); break;
					case '(': escaped.Append("\\28"); break;
					case ')': escaped.Append("\\29"); break;
					case '\0': escaped.Append("\\00"); break;
					default: escaped.Append(c); break;
				}
			}
			return escaped.ToString();
		}
		////////////////////////////////////////////////

		// contact local machine to retrieve members local group members
		public ArrayList GetLocalGroupMembers(string strComputer, string groupName)
		{
			ArrayList groupMembers = new ArrayList();

			DirectoryEntry group;
			// Creating the entry does not contact the machine, so a bad computer or group name
			// fails at Invoke below, outside this catch.
			try
			{
				group = new DirectoryEntry("WinNT://"+strComputer+"/"+groupName);
			}
			catch (Exception)
			{
				return null;
			}

			// Each native member object is wrapped only long enough to read its name.
			foreach(Object member in (IEnumerable)group.Invoke("members",new object[0]))
			{
				using(DirectoryEntry dirEntry=new DirectoryEntry(member))
				{
					groupMembers.Add(dirEntry.Name);
				}
			}

			return groupMembers;
		}
		////////////////////////////////////////////////
	}
}
