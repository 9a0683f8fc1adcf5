/*
 * Holds the settings chosen for one site as plain properties, each reading and writing one private
 * field with no checks, conversion or side effects. A value read back is always the value last
 * assigned, and an unset one is null, or false for IsMainSite.
 */
namespace AuthAnvilConfiguration
{
    /// <summary>
    /// Gathers the choices made for one site, to show them for review before they are applied.
    /// </summary>
    class SummaryContainer
    {
        #region Member Variables
            /// <summary>
            /// Each string field stays null until its property is set, so code that builds review
            /// text from these must allow for null.
            /// </summary>
            private string selectedSiteFullUrl;
            private string webServiceURL;
            private string webServiceSecondaryURL;
            private string sessionTimeout;
            /// <summary>
            /// Addresses and groups are each held as one string, and nothing here splits them into
            /// entries or checks their format.
            /// </summary>
            private string whiteListedIps;
            private string allowedGroups;
            /// <summary>
            /// Ties the summary back to the registry entry for the selected site.
            /// </summary>
            private string regKeyPath;
            /// <summary>
            /// Site identifiers are kept as text, so assigning one involves no numeric parsing or
            /// range check.
            /// </summary>
            private string siteID;
            private string secondarySiteID;
            /// <summary>
            /// Defaults to false, so a summary whose caller never sets it reads as not being the
            /// main site.
            /// </summary>
            private bool isMainSite;
        #endregion Member Variables 

        #region Properties
            /// <summary>
            /// Stored exactly as given. The URL is not parsed or normalised, so trailing slashes or
            /// differences in case come back unchanged.
            /// </summary>
            public string SelectedSiteFullUrl
            {
                get
                {
                    return this.selectedSiteFullUrl;
                }
                set
                {
                    this.selectedSiteFullUrl = value;
                }
            }
            public string WebServiceURL
            {
                get
                {
                    return this.webServiceURL;
                }
                set
                {
                    this.webServiceURL = value;
                }
            }

            /// <summary>
            /// Alternate service endpoint, kept alongside the primary URL. SecondarySiteID goes
            /// with it in the same way.
            /// </summary>
            public string WebServiceSecondaryURL
            {
                get
                {
                    return this.webServiceSecondaryURL;
                }
                set
                {
                    this.webServiceSecondaryURL = value;
                }
            }
            public string SiteID
            {
                get
                {
                    return this.siteID;
                }
                set
                {
                    this.siteID = value;
                }
            }
            /// <summary>
            /// Kept as entered text. Values are not validated in this class.
            /// </summary>
            public string SessionTimeout
            {
                get
                {
                    return this.sessionTimeout;
                }
                set
                {
                    this.sessionTimeout = value;
                }
            }
            /// <summary>
            /// Setting this replaces the whole string. Adding one address means reading, editing
            /// and writing back the full value.
            /// </summary>
            public string WhiteListedIps
            {
                get
                {
                    return this.whiteListedIps;
                }
                set
                {
                    this.whiteListedIps = value;
                }
            }

            public string AllowedGroups
            {
                get
                {
                    return this.allowedGroups;
                }
                set
                {
                    this.allowedGroups = value;
                }
            }  
            /// <summary>
            /// Spelled RegKeypath, which differs in case from the field regKeyPath, and callers
            /// must use this spelling.
            /// </summary>
            public string RegKeypath
            {
                get
                {
                    return regKeyPath;
                }
                set
                {
                    this.regKeyPath = value;
                }
            }
            public string SecondarySiteID
            {
                get
                {
                    return this.secondarySiteID;
                }
                set
                {
                    this.secondarySiteID = value;
                }
            }
            /// <summary>
            /// Setting this flag changes no other property, so SecondarySiteID and
            /// WebServiceSecondaryURL keep their values either way.
            /// </summary>
            public bool IsMainSite
            {
                get
                {
                    return this.isMainSite;
                }
                set
                {
                    this.isMainSite = value;
                }
            }
        #endregion Properties
    }
}
