/*
 * Holds one virtual directory as read by the GetVirtualDirectoryList overloads: its path within
 * the application, the physical folder it maps to, its IsLocallyStored flag, and
 * VirtualDirectoryIndex, its position in the application's VirtualDirectories. Nothing in
 * IIS7_Operations takes that index back as an argument.
 */
namespace IxmeRix.Tools.IIS7
{
    class SiteVirtualDirectoryInfo
    {
        #region MemberVaribles
        private string virtualDirectoryPath;
        private string virtualDirectoryPhysicalPath;
        private int virtualDirectoryIndex;
        private bool isLocallyStored;
        #endregion MemberVaribles

        #region Properties
        public string VirtualDirectoryPath
        {
            get { return this.virtualDirectoryPath; }
            set { this.virtualDirectoryPath = value; }
        }

        public string VirtualDirectoryPhysicalPath
        {
            get { return this.virtualDirectoryPhysicalPath; }
            set { this.virtualDirectoryPhysicalPath = value; }
        }

        public int VirtualDirectoryIndex
        {
            get { return this.virtualDirectoryIndex; }
            set { this.virtualDirectoryIndex = value; }
        }

        public bool IsLocallyStored
        {
            get { return this.isLocallyStored; }
            set { this.isLocallyStored = value; }
        }
        #endregion Properties
    }
}
