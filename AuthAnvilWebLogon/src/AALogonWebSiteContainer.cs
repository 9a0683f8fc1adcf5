/*
 * Holds, as plain settable properties with no checks, one web site's ID, URL, name, registry key
 * path, display name, index and flags telling whether it is protected, a main site, an application
 * or a virtual directory.
 */
namespace AuthAnvilWebLogon
{
	/// <summary>
	/// Stores the information needed to protect a website.
	/// </summary>
	internal class AALogonWebSiteContainer
	{
		/// <summary>
		/// The constructor sets nothing, so until assigned the strings stay null, the flags false
		/// and the index 0.
		/// </summary>
		public AALogonWebSiteContainer()
		{
		}

		/// <summary>
		/// Each field below backs exactly one property of the same name, which reads and writes it
		/// directly.
		/// </summary>
		private string siteID;
		private string siteFullURL;
		private string siteName;
		private string registryKeyPath;
		private bool isProtectedSite;
		private bool isMainSite;
		private bool isApplication;
		private bool isVirtualDirectory;
		private int webSiteIndex; 
		private string friendlyDisplayName;

		public string SiteID
		{
			get{return siteID;} 
			set{siteID=value;}
		}
		public string SiteFullURL
		{
			get{return siteFullURL;} 
			set{siteFullURL=value;}
		}
		public string SiteName
		{
			get{return siteName;} 
			set{siteName=value;}
		}
		public string RegistryKeyPath
		{
			get{return registryKeyPath;} 
			set{registryKeyPath=value;}
		}
		public bool IsProtectedSite
		{
			get{return isProtectedSite;} 
			set{isProtectedSite=value;}
		}
		public bool IsMainSite
		{
			get{return isMainSite;} 
			set{isMainSite=value;}
		}
		public int WebSiteIndex
		{
			get{return webSiteIndex;} 
			set{webSiteIndex=value;}
		}
		public string FriendlyDisplayName
		{
			get{return friendlyDisplayName;} 
			set{friendlyDisplayName=value;}
		}
		public bool IsApplication
		{
			get{return isApplication;}
			set{isApplication = value;}
		}
		public bool IsVirtualDirectory
		{
			get{return isVirtualDirectory;}
			set{isVirtualDirectory = value;}
		}
	}
}
