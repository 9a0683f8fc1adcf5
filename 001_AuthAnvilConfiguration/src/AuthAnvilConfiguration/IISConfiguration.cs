using System;
using System.Collections.Generic;
using System.DirectoryServices; 

namespace AuthAnvilConfiguration
{
    class IISConfiguration
    {





        /// <summary>
        /// Removes the authanvilwebLogon.dll from a specific website.
        /// uses the metabase as the path to know what site do deal with.
        /// </summary>
        /// <param name="metabasePath"></param>
        public static void RemoveWebLogonDllFromSelectedWebsite(string metabasePath)
        {

            // The entry is rebuilt from the current directory, so it matches only when the DLL was
            // registered with the same directory.
            string dllPath = System.Environment.CurrentDirectory;
            dllPath = dllPath + "\\AAWebLogon.dll";
            string weblogonBindings = "ScriptMaps";
            // This must equal the stored ScriptMaps entry exactly, e.g.
            // *,"C:\dir\AAWebLogon.dll",0,All.
            string weblogonbindings = "*," + "\"" + dllPath + "\"" + ",0,All";

            object o = null; 


            // Errors are logged and not rethrown, so the caller goes on with the next site.
            try
            {


                DirectoryEntry dEntry = new DirectoryEntry(metabasePath);
                PropertyValueCollection propValues = dEntry.Properties[weblogonBindings];
             
                o = weblogonbindings;
                propValues.Remove(o);
                dEntry.CommitChanges();
            }

            catch (Exception ex)
            {
                // The message is compared as text, and this case is logged as an absent property.
                if (ex.Message == @"HRESULT 0x80005006")
                {

                    Logger.WriteToLogFile(" Property " + weblogonBindings + " does not exist at " + metabasePath);

                }

                else
                {
                    Logger.WriteToLogFile(@"AddWebLogonDllToSelectedWebsite with the following exception:" + ex.Message);
                }




            }
        }//EOM


    }
}
