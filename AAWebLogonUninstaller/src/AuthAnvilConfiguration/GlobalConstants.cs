/*
 * Gathers the registry locations, registry value names and IIS metabase path shared by the
 * registry and IIS code, together with a title and text string for each page of the configuration
 * wizard.
 */
namespace AuthAnvilConfiguration
{
    public class GlobalConstants
    {
        /// <summary>
        /// Parent of the Config key, so deleting this tree at the end of uninstall also removes
        /// every per-site key left beneath Config.
        /// </summary>
        public const string HKLM_RK_AAWEBAGENT = @"SOFTWARE\IxmeRix\AuthAnvilWebLogon";
        /// <summary>
        /// Read as one subkey per website, each of which may hold one subkey per virtual directory.
        /// </summary>
        public const string HKLM_SK_AAWEBAGENT_CONFIG = @"SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config";
        /// <summary>
        /// Same key with the hive prefixed, the form IISOperations builds; "HKEY_Local_Machine\" is
        /// 19 characters, the length cut off by the Substring(19) calls.
        /// </summary>
        public const string HKLM_FULLYQUALIFIED_CONFIGPATH = @"HKEY_Local_Machine\SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config";
        public const string HKLM_KV_WEBSITE_ID = @"WebSiteID";
        public const string HKLM_KV_WEBDIRECTORY_ID = @"WebDirectoryID";
        /// <summary>
        /// ADSI root of the IIS web service; its children whose schema class is IIsWebServer are
        /// taken as websites.
        /// </summary>
        public const string IIS_MAIN_PATH_WEBSITES = @"IIS://localhost/w3svc";

        /// <summary>
        /// Value names written by CreateWebSiteRegistryKeys; reading compares names upper-cased, so
        /// the case stored in the registry does not matter.
        /// </summary>
        public const string REGVALNAME_AUTHORIZEDGROUPS = @"AuthorizedGroups";
        public const string REGVALNAME_ENABLED = @"Enabled";
        public const string REGVALNAME_SERVICEURL = @"ServiceUrl";
        public const string REGVALNAME_SESSIONTIEMOUT = @"SessionTimeout";
        public const string REGVALNAME_WHITELISTEDIPS = @"WhiteListedIps";
        public const string REGVALNAME_SHOWIMAGESONLOGON = @"ShowImagesOnLogon";






        public const string MAINPAGETEXT = @"This tool will configure AuthAnvil's strong authenticaton support into your IIS web server, enabling you to protect web applications or complete web sites.";
        public const string MAINPAGETITLE = @"AuthAnvil Web Logon Agent Configuration Wizard";

        public const string WP1_TITLE = @"Protect Or Unprotect A Website ";
        public const string WP1_TEXT = @"Choose to either protect or modify the protection level of a web directory configured for the AuthAnvil Web Logon Agent.";

        public const string WP2A_TITLE = @"Select The Web Directory";
        public const string WP2A_TEXT = @"Choose the web directory you would like to protect with the AuthAnvil Web Logon Agent.";

        public const string WP2B_TITLE = @"Edit Existing Protection On A Web Directory";
        public const string WP2B_TEXT = @"Choose the web directory you would like to reconfigure for the AuthAnvil Web Logon Agent.";

        public const string WP3_TITLE = @"Protection Settings";
        public const string WP3_TEXT = @"Please edit the configuration settings for the protected directory, or keep the current settings.";

        public const string WP4_TITLE = @"IP Address Overrides";
        public const string WP4_TEXT = @"Add or remove IP addresses that will NOT require authentication.";

        public const string WP5_TITLE = @"Authorized Groups";
        public const string WP5_TEXT = @"Select a group to which the AuthAnvil Web Logon Agent will alllow authorization for this protected directory.";

        public const string WP6_TITLE = @"Summary";
        public const string WP6_TEXT = @"The following is a summary of selected action(s) that will occur when the finished button is clicked.";

     

        


        public GlobalConstants()
        {

        }
    }
}
