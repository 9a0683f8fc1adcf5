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

            // The entry is rebuilt from the uninstaller's own folder, where the DLL was installed
            // and registered, whatever the working directory.
            string dllPath = System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
            dllPath = dllPath + "\\AAWebLogon.dll";
            string propertyName = "ScriptMaps";
            // This must equal the stored ScriptMaps entry exactly, e.g.
            // *,"C:\dir\AAWebLogon.dll",0,All.
            string scriptMapToRemove = "*," + "\"" + dllPath + "\"" + ",0,All";


            // Errors are logged and not rethrown, so the caller goes on with the next site.
            try
            {


                using (DirectoryEntry dEntry = new DirectoryEntry(metabasePath))
                {
                    PropertyValueCollection propValues = dEntry.Properties[propertyName];

                    propValues.Remove(scriptMapToRemove);
                    dEntry.CommitChanges();
                }
            }

            catch (Exception ex)
            {
                // The message names the HRESULT among other text; this case is logged as an
                // absent property.
                if (ex.Message.Contains(@"0x80005006"))
                {

                    Logger.WriteToLogFile(" Property " + propertyName + " does not exist at " + metabasePath);

                }

                else
                {
                    Logger.WriteToLogFile(@"AddWebLogonDllToSelectedWebsite with the following exception:" + ex.Message);
                }




            }
        }//EOM


    }
}
