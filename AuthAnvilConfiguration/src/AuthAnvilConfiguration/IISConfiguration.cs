/*
 * Reads and edits IIS metabase entries through System.DirectoryServices. One method dumps an
 * entry's properties as text lines, others append a web service extension restriction or a
 * wildcard script map pointing at a DLL beside the running executable, and one removes that script
 * map. Each opens a DirectoryEntry for the given path, changes one multi-valued property, commits
 * and disposes the entry in finally, logging failures instead of throwing them.
 * SetDCOMBridgePermissions launches DComPerm.exe twice, once for NETWORK SERVICE and once for the
 * anonymous user name that GetIusrAccountName reads from the W3SVC root.
 */
using System;
using System.DirectoryServices;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;

namespace AuthAnvilConfiguration
{

	internal class IISConfiguration
	{
        public static ArrayList EnumerateProperties(string metabasePath)
        {
            // Zero-based index of the property being listed; it appears only in the "Property
            // Name" lines.
            int PropertyNumber = 0;
            ArrayList alret = new ArrayList();
            // The header line is added before anything can fail, so even a failed call returns a
            // list with at least this entry.
            alret.Add("properties for : " + metabasePath);
            DirectoryEntry webRoot = null;
            try
            {
                webRoot = new DirectoryEntry(metabasePath);

                PropertyCollection pColl = webRoot.Properties;

                alret.Add("total properties : " + pColl.Count);

                foreach (string pName in pColl.PropertyNames)
                {
                    alret.Add("Property Name : " + pName + "  property  Number " + PropertyNumber.ToString());

                    // Each value of a multi-valued property gets its own line. A property with two
                    // values yields one name line, two value lines and three separator lines.
                    foreach (object obj in webRoot.Properties[pName])
                    {
                        alret.Add("  -->>  property String = " + obj.ToString() + " Property Type =" + obj.GetType().ToString());
                    }

                    alret.Add("--");
                    alret.Add("***************Next Property *********************");
                    alret.Add("--");

                    PropertyNumber++;
                }

                alret.Add("end of properties");

                return alret;
            }
            catch (Exception)
            {
                // A failure returns whatever lines were collected so far; callers can spot this
                // only by the missing "end of properties" line.
                return alret;
            }
            finally
            {
                if (webRoot != null) webRoot.Dispose();
            }


        }


		public static  void AddSetISAPIExtensionToAllowed(string metabasePath)
		{
			
			string PropertyName = "WebSvcExtRestrictionList";

			// StartupPath is the folder of the running executable, so the DLL must be installed
			// next to it for the registered path to resolve.
			string StartupPath =  System.Windows.Forms.Application.StartupPath;

            StartupPath += @"\AAWebLogon.dll";
			
			// The path is written unquoted into the comma-separated fields, unlike the quoted path
			// in the ScriptMaps entry below.
			string NewIsapiExtension =   "1," + StartupPath + ",1,,AuthAnvil Web Logon Agent";

			DirectoryEntry newWeb = null;
			try
			{
                newWeb = new DirectoryEntry(metabasePath);

                PropertyValueCollection ppvc = newWeb.Properties[PropertyName];

                //Add a new property to the file paths to Web logon DLL
                // Add appends without checking for an existing identical entry, so repeated runs
                // store duplicates.
                ppvc.Add(NewIsapiExtension);

                // Changes made through Properties stay in the local cache until CommitChanges
                // writes them to the metabase.
                newWeb.CommitChanges();
			}
			catch(Exception ee)
			{
                // A message naming HRESULT 0x80005006 is treated as a missing property; any other
                // error falls through to the generic log line.
                if (ee.Message.Contains("0x80005006"))
                {
                    Logger.WriteToLogFile(" Property " + PropertyName + " does not exist at " + metabasePath);
                }
                else
                {
                    Logger.WriteToLogFile("Failed in AddSetISAPIExtensionToAllowed with the following exception:" + ee.Message);
                }
			}
			finally
			{
				if (newWeb != null) newWeb.Dispose();
			}
			

		}

		public static void AddWebLogonDllToSelectedWebsite(string metabasePath)
		{

			string StartupPath =  System.Windows.Forms.Application.StartupPath;

            StartupPath += @"\AAWebLogon.dll";
			
			string PropertyName = "ScriptMaps";
            // For a startup folder of C:\App this builds *,"C:\App\AAWebLogon.dll",0,All, a
            // wildcard map that sends every request through the DLL.
            string NewScriptMap = "*,\"" + StartupPath + "\",0,All";

			DirectoryEntry newWeb = null;
			try
			{
				
				newWeb = new DirectoryEntry(metabasePath);
				
				PropertyValueCollection ppvc = newWeb.Properties[PropertyName];

                //Add a new property to the file paths to Web logon DLL
				ppvc.Add(NewScriptMap);

				newWeb.CommitChanges();
				
			}
			catch(Exception ee)
			{
                if (ee.Message.Contains("0x80005006"))
                {
                    Logger.WriteToLogFile(" Property " + PropertyName + " does not exist at " + metabasePath);
                }
                else
                {
                    Logger.WriteToLogFile("AddWebLogonDllToSelectedWebsite with the following exception:" + ee.Message);
                }
			}
			finally
			{
				if (newWeb != null) newWeb.Dispose();
			}
		}

		public static void RemoveWebLogonDllFromSelectedWebsite(string metabasePath)
		{

			string StartupPath =  System.Windows.Forms.Application.StartupPath;

            StartupPath += @"\AAWebLogon.dll";

            string PropertyName = "ScriptMaps";
            // Remove matches the exact string, so it must be built exactly as in
            // AddWebLogonDllToSelectedWebsite. A map added while running from another folder will
            // not match.
            string ScriptMapToRemove = "*,\"" + StartupPath + "\",0,All";


			DirectoryEntry newWeb = null;
			try
			{
				
				newWeb = new DirectoryEntry(metabasePath);
				
				PropertyValueCollection ppvc = newWeb.Properties[PropertyName];

				ppvc.Remove(ScriptMapToRemove);

				newWeb.CommitChanges();
				
			}
			catch(Exception ee)
			{
                if (ee.Message.Contains("0x80005006"))
                {
                    Logger.WriteToLogFile(" Property " + PropertyName + " does not exist at " + metabasePath);
                }
                else
                {
                    Logger.WriteToLogFile("AddWebLogonDllToSelectedWebsite with the following exception:" + ee.Message);
                }
			}
			finally
			{
				if (newWeb != null) newWeb.Dispose();
			}
		}

        public static void SetDCOMBridgePermissions()
        {
            ProcessStartInfo psi = new ProcessStartInfo("DComPerm.exe");
            psi.Arguments = "-al {8DE71DE8-D3E5-4305-B72E-81CDC62B9697} set \"NETWORK SERVICE\" permit level:ll,la";
            // Process.Start does not wait, so the two runs may overlap. Start failures are not
            // caught here and reach the caller.
            Process.Start(psi);

            // The name is null when the metabase read fails. The second run still starts, with an
            // empty account name.
            string DefaultIUSRName = GetIusrAccountName();

            ProcessStartInfo psi2 = new ProcessStartInfo("DComPerm.exe");
            // Null becomes empty and any double quotes are stripped, so the name stays a single
            // quoted argument.
            psi2.Arguments = "-al {8DE71DE8-D3E5-4305-B72E-81CDC62B9697} set \"" + (DefaultIUSRName ?? "").Replace("\"", "") + "\" permit level:ll,la";
            Process.Start(psi2);

        }

        private static string GetIusrAccountName()
        {
            string PropertyName = "AnonymousUserName";

            string metabasePath = "IIS://Localhost/W3SVC";

            string returnValue = null;

            DirectoryEntry directoryEntry = null;
            try
            {

                directoryEntry = new DirectoryEntry(metabasePath);

                PropertyValueCollection ppvc = directoryEntry.Properties[PropertyName];

                // If the property has no value, Value is null and ToString throws. The catch below
                // logs this and returns null.
                returnValue = ppvc.Value.ToString();

                return returnValue;

            }
            catch (Exception ee)
            {
                if (ee.Message.Contains("0x80005006"))
                {
                    Logger.WriteToLogFile(" Property " + PropertyName + " does not exist at " + metabasePath);
                }
                else
                {
                    Logger.WriteToLogFile("Failed SetDCOMBridgePermissions with the following exception:" + ee.Message);
                }

                // returnValue is still null here, because the only assignment precedes the return
                // in the try block.
                return returnValue;
            }
            finally
            {
                if (directoryEntry != null) directoryEntry.Dispose();
            }
        }



	}
}
