/*
 * Holds one IIS application as read by the GetApplicationList overloads: its virtual path,
 * application pool name, IsLocallyStored flag, and ApplicationIndex, its position within the
 * site's Applications. That index is what the GetVirtualDirectoryList overloads with an int
 * application argument take as iisApplicationIndex.
 */
namespace IxmeRix.Tools.IIS7
{
    class SiteApplicationInfo
    {
        #region MemberVariables
        private string applicationPath;
        private string applicationPoolName;
        private bool isLocallyStored;
        private int applicationIndex;
        #endregion MemberVariables

        #region Properties
        public string ApplicationPath
        {
            get { return this.applicationPath; }
            set { this.applicationPath = value; }
        }

        public string ApplicationPoolName
        {
            get { return this.applicationPoolName; }
            set { this.applicationPoolName = value; }
        }

        public bool IsLocallyStored
        {
            get { return this.isLocallyStored; }
            set { this.isLocallyStored = value; }   
        }

        public int ApplicationIndex
        {
            get { return this.applicationIndex; }
            set { this.applicationIndex = value; }
        }

        #endregion Properties
    }
}
