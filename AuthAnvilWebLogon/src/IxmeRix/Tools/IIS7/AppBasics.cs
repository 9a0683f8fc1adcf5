/*
 * Three plain record types hold details of a site, of an application within it, and of a virtual
 * directory, each as get/set properties over private fields. They contain no logic and read
 * nothing themselves: the code that fills them sets every value. The types add no validation, so
 * any string, number or flag is stored as given.
 */
namespace IxmeRix.Tools.IIS7
{
    using System;
    using System.Management;
    using System.DirectoryServices;
    using Microsoft.Web.Administration;
    class SiteInfo
    {
        /// <summary>
        /// Starts as null, so SiteName reads null until a caller assigns it.
        /// </summary>
        private string siteName = null;
        public string SiteName {
            set { siteName = value; }
            get { return siteName; }
        }

        private Int64 siteId;
        public Int64 SiteID {
            set { siteId = value; }
            get { return siteId; }
        }

        /// <summary>
        /// Like the other index fields here, this defaults to 0 when never set, which cannot be
        /// told apart from an explicit index of 0.
        /// </summary>
        private int siteIndex;
        public int SiteIndex {
            get { return siteIndex; }
            set { siteIndex = value; }
        }
    }

    class SiteApplicationInfo
    {
        private string applicationPath;

        public string ApplicationPath
        {
            get { return applicationPath; }
            set { applicationPath = value; }
        }

        private string applicationPoolName;

        public string ApplicationPoolName
        {
            get { return applicationPoolName; }
            set { applicationPoolName = value; }
        }

        /// <summary>
        /// Defaults to false until set; the virtual directory type keeps its own separate flag.
        /// </summary>
        private bool isLocallyStored;

        public bool IsLocallyStored
        {
            get { return isLocallyStored; }
            set { isLocallyStored = value; }
        }

        private int applicationIndex;

        public int ApplicationIndex
        {
            get { return applicationIndex; }
            set { applicationIndex = value; }
        }
    }

    class SiteVirtualDirectoryInfo {
        private string virtualDirectoryPath;

        public string VirtualDirectoryPath {
            get { return virtualDirectoryPath; }
            set { virtualDirectoryPath = value; }
        }

        private string virtualDirectoryPhysicalPath;

        public string VirtualDirectoryPhysicalPath {
            get { return virtualDirectoryPhysicalPath; }
            set { virtualDirectoryPhysicalPath = value; }
        }

        private int virtualDirectoryIndex;

        public int VirtualDirectoryIndex {
            get { return virtualDirectoryIndex; }
            set { virtualDirectoryIndex = value; }
        }

        private bool isLocallyStored;

        public bool IsLocallyStored {
            get { return isLocallyStored; }
            set { isLocallyStored = value; }
        }
    }
}
