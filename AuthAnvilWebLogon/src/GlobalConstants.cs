namespace AuthAnvilWebLogon
{
    /// <summary>
    /// Registry key and value names, the IIS path, setup wizard texts. The registry readers match
    /// value names against upper-cased literals, so renaming a value here means changing the
    /// matching case label too.
    /// </summary>
    public class GlobalConstants
    {

		//This is the main agent software registry key
		public const string HKLM_RK_AAWEBAGENT = "SOFTWARE\\IxmeRix\\AuthAnvilWebLogon";
		
		//This is the main configuration registry key.
		public const string HKLM_SK_AAWEBAGENT_CONFIG = "SOFTWARE\\IxmeRix\\AuthAnvilWebLogon\\Config";
		
		//This is the full registry key
		public const string HKLM_FULLYQUALIFIED_CONFIGPATH = "HKEY_Local_Machine\\SOFTWARE\\IxmeRix\\AuthAnvilWebLogon\\Config";

		//this is the registry key to impersonate our special user, if needed
		public const string HKLM_IMPERSONATEUSER_KEY = "SOFTWARE\\IxmeRix\\AuthAnvilWebLogon";

		//These are the names of the registry values that store the impersonation user name and password.
		public const string REGVALNAME_IMPERSONATEUSERNAME = "IMPU";
		/// <summary>
		/// Read back through the case labels "IMPU" and "IMPP" in ReadImpUserRegKeys.
		/// </summary>
		public const string REGVALNAME_IMPERSONATEUSERPASSWORD = "IMPP";

		public const string HKLM_KV_WEBSITE_ID = "WebSiteID";
		public const string HKLM_KV_WEBDIRECTORY_ID = "WebDirectoryID";

		/// <summary>
		/// ADSI path of the local IIS web service, used with System.DirectoryServices.
		/// </summary>
		public const string IIS_MAIN_PATH_WEBSITES = "IIS://localhost/w3svc";

		//These are the lowest tier key values that are stored for a website.
		public const string REGVALNAME_AUTHORIZEDGROUPS = "AuthorizedGroups";
		public const string REGVALNAME_ENABLED = "Enabled";
		public const string REGVALNAME_SERVICEURL = "ServiceUrl";
		/// <summary>
		/// The constant name is spelled as it stands; the stored value name is "SessionTimeout",
		/// matched by case SESSIONTIMEOUT.
		/// </summary>
		public const string REGVALNAME_SESSIONTIEMOUT = "SessionTimeout";
		/// <summary>
		/// Written as a multi-string value, as is AuthorizedGroups; the readers cast both to
		/// string[].
		/// </summary>
		public const string REGVALNAME_WHITELISTEDIPS = "WhiteListedIps";
		public const string REGVALNAME_SHOWIMAGESONLOGON = "ShowImagesOnLogon"; //used by 'Enable Two-Factor on Specific Login Page' section to determine whether or not the .jpg files that come with the product should automatically be included in the logon page they are protecting

		

		/// <summary>
		/// Setup wizard texts; each WPn_TITLE goes with the WPn_TEXT of the same number.
		/// </summary>
		public const string MAINPAGETEXT = "This tool will configure AuthAnvil's strong authenticaton support into your IIS web server, enabling you to protect virtual web directories.";
		public const string MAINPAGETITLE = "AuthAnvil Web Logon Agent Configuration Wizard";
		public const string WP1_TITLE = "Protect Or Unprotect A Website ";
		public const string WP1_TEXT = "Choose to either protect or modify the protection level of a web directory configured for the AuthAnvil Web Logon Agent.";
		public const string WP2A_TITLE = "Select The Virtual Web Directory";
		public const string WP2A_TEXT = "Choose the virtual web directory you would like to protect with the AuthAnvil Web Logon Agent.";
		public const string WP2B_TITLE = "Edit Existing Protection On A Web Directory";
		public const string WP2B_TEXT = "Choose the web directory you would like to reconfigure for the AuthAnvil Web Logon Agent.";
		public const string WP3_TITLE = "Protection Settings";
		public const string WP3_TEXT = "Please edit the configuration settings for the protected directory, or keep the current settings.";
		public const string WP4_TITLE = "IP Address Overrides";
		public const string WP4_TEXT = "Add or remove IP addresses that will NOT require authentication.";
		public const string WP5_TITLE = "Authorized Groups";
		public const string WP5_TEXT = "Select a group to which the AuthAnvil Web Logon Agent will alllow authorization for this protected directory.";
		public const string WP6_TITLE = "Summary";
		public const string WP6_TEXT = "The following is a summary of selected action(s) that will occur when the finished button is clicked.";

    }
}
