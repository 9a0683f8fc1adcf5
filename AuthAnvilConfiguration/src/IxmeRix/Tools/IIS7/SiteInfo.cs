/*
 * Holds one IIS site as read by GetSiteList: its name, its IIS Id as a long, and SiteIndex, its
 * position in the server's Sites. The overloads with an int site argument take SiteIndex, not the
 * Id.
 */
namespace IxmeRix.Tools.IIS7
{
    class SiteInfo
    {
        #region MemberVariables
        private string siteName;
        private long siteId;
        private int siteIndex;
        #endregion MemberVariables

        #region Properties        
        public string SiteName
        {
            get { return this.siteName; }
            set { this.siteName = value; }
        }

        public long SiteID
        {
            get { return this.siteId; }
            set { this.siteId = value; }
        }

        public int SiteIndex
        {
            get { return this.siteIndex; }
            set { this.siteIndex = value; }
        }
        #endregion Properties
    }
}
