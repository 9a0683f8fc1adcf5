// STAND-IN for IIS 7's configuration API, Microsoft.Web.Administration, which no package registry
// serves. Only what IxmeRix.Tools.IIS7.IIS7_Operations calls. It reads sites, applications and
// virtual directories from an applicationHost.config file in IIS's own XML format, whose place is the
// setting IIS_APPHOST_CONFIG (environment), default /etc/iis/applicationHost.config. Sections are read
// and written in that file (GetApplicationHostConfiguration) or in the web.config of a site root or
// of the physical folder behind a virtual path (GetWebConfiguration). A relative physicalPath is taken
// from the configuration file's folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ServerManager : IDisposable
    {
        private readonly string applicationHostFile;
        private readonly XDocument applicationHost;
        private readonly List<Configuration> opened = new List<Configuration>();

        public ServerManager()
        {
            applicationHostFile = Path.GetFullPath(Environment.GetEnvironmentVariable("IIS_APPHOST_CONFIG") ?? "/etc/iis/applicationHost.config");
            applicationHost = XDocument.Load(applicationHostFile);
        }

        public SiteCollection Sites
        {
            get
            {
                XElement sites = applicationHost.Root.Element("system.applicationHost").Element("sites");
                return new SiteCollection(sites.Elements("site").Select(s => new Site(s)).ToList());
            }
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return Open(applicationHostFile, applicationHost);
        }

        public Configuration GetWebConfiguration(string siteName)
        {
            return GetWebConfiguration(siteName, "/");
        }

        /// <summary>
        /// The web.config of the folder behind virtualPath: the application with the longest path
        /// that starts it, then that application's virtual directory with the longest path that
        /// starts the rest.
        /// </summary>
        public Configuration GetWebConfiguration(string siteName, string virtualPath)
        {
            Site site = Sites[siteName];
            if (site == null)
            {
                throw new FileNotFoundException("Site not found: " + siteName);
            }
            string path = "/" + (virtualPath ?? "").Trim('/');
            Application application = site.Applications.Items.Where(a => Starts(path, a.Path)).OrderBy(a => a.Path.Length).Last();
            string rest = "/" + path.Substring(application.Path.TrimEnd('/').Length).Trim('/');
            VirtualDirectory directory = application.VirtualDirectories.Items.Where(v => Starts(rest, v.Path)).OrderBy(v => v.Path.Length).Last();
            string folder = Path.Combine(PhysicalFolder(directory.PhysicalPath), rest.Substring(directory.Path.TrimEnd('/').Length).TrimStart('/'));
            string file = Path.Combine(folder, "web.config");
            return Open(file, File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("configuration")));
        }

        /// <summary>
        /// The files are read whole when opened, so no handle is left to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Saves every configuration file opened through this manager.
        /// </summary>
        public void CommitChanges()
        {
            foreach (Configuration configuration in opened)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(configuration.File));
                configuration.Document.Save(configuration.File);
            }
        }

        private Configuration Open(string file, XDocument document)
        {
            Configuration configuration = new Configuration(file, document);
            opened.Add(configuration);
            return configuration;
        }

        private string PhysicalFolder(string physicalPath)
        {
            return Path.Combine(Path.GetDirectoryName(applicationHostFile), Environment.ExpandEnvironmentVariables(physicalPath));
        }

        private static bool Starts(string path, string prefix)
        {
            prefix = prefix.TrimEnd('/');
            return prefix.Length == 0 || string.Equals(path, prefix, StringComparison.OrdinalIgnoreCase)
                || path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SiteCollection
    {
        private readonly List<Site> sites;

        internal SiteCollection(List<Site> sites)
        {
            this.sites = sites;
        }

        public int Count
        {
            get { return sites.Count; }
        }

        public Site this[int index]
        {
            get { return sites[index]; }
        }

        /// <summary>
        /// Null when no site has that name.
        /// </summary>
        public Site this[string name]
        {
            get { return sites.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class Site
    {
        private readonly XElement element;

        internal Site(XElement element)
        {
            this.element = element;
        }

        public string Name
        {
            get { return (string)element.Attribute("name"); }
        }

        public long Id
        {
            get { return (long)element.Attribute("id"); }
        }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(element.Elements("application").Select(a => new Application(a)).ToList()); }
        }
    }

    public class ApplicationCollection
    {
        internal readonly List<Application> Items;

        internal ApplicationCollection(List<Application> items)
        {
            Items = items;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public Application this[int index]
        {
            get { return Items[index]; }
        }

        public Application this[string path]
        {
            get { return Items.FirstOrDefault(a => string.Equals(a.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    public class Application
    {
        private readonly XElement element;

        internal Application(XElement element)
        {
            this.element = element;
        }

        public string Path
        {
            get { return (string)element.Attribute("path"); }
        }

        public string ApplicationPoolName
        {
            get { return (string)element.Attribute("applicationPool"); }
        }

        /// <summary>
        /// Every application is defined in applicationHost.config itself.
        /// </summary>
        public bool IsLocallyStored
        {
            // The library reports here whether the element is defined in the configuration file it
            // was read from; this stub gives true whatever the file.
            get { return true; }
        }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(element.Elements("virtualDirectory").Select(v => new VirtualDirectory(v)).ToList()); }
        }
    }

    public class VirtualDirectoryCollection
    {
        internal readonly List<VirtualDirectory> Items;

        internal VirtualDirectoryCollection(List<VirtualDirectory> items)
        {
            Items = items;
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public VirtualDirectory this[int index]
        {
            get { return Items[index]; }
        }
    }

    public class VirtualDirectory
    {
        private readonly XElement element;

        internal VirtualDirectory(XElement element)
        {
            this.element = element;
        }

        public string Path
        {
            get { return (string)element.Attribute("path"); }
        }

        public string PhysicalPath
        {
            get { return (string)element.Attribute("physicalPath"); }
        }

        public bool IsLocallyStored
        {
            // This is fixed at true, as for Application, where the library reports the file that
            // defines the element.
            get { return true; }
        }
    }

    public class Configuration
    {
        internal readonly string File;
        internal readonly XDocument Document;

        internal Configuration(string file, XDocument document)
        {
            File = file;
            Document = document;
        }

        /// <summary>
        /// A section path such as "system.webServer/handlers" names nested elements below the root;
        /// absent ones are created.
        /// </summary>
        public ConfigurationSection GetSection(string sectionPath)
        {
            XElement element = Document.Root;
            foreach (string name in sectionPath.Split('/'))
            {
                XElement child = element.Element(name);
                if (child == null)
                {
                    child = new XElement(name);
                    // The library checks a section path against the declared sections and throws
                    // for an undeclared one; this stub creates any path, so a misspelt section
                    // becomes a new empty element.
                    element.Add(child);
                }
                element = child;
            }
            return new ConfigurationSection(element);
        }
    }

    public class ConfigurationElement
    {
        internal readonly XElement Element;

        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        public string ElementTagName
        {
            get { return Element.Name.LocalName; }
        }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { Element.SetAttributeValue(attributeName, value is bool ? value.ToString().ToLowerInvariant() : value); }
        }

        public object GetAttributeValue(string attributeName)
        {
            // Every value comes back as the attribute's string, or null when the attribute is
            // absent. The library returns values typed by the section's schema, such as bool or
            // int, and gives the schema default for an attribute that is not set.
            return (string)Element.Attribute(attributeName);
        }
    }

    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element)
            : base(element)
        {
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(Element);
        }
    }

    /// <summary>
    /// The child elements (add, remove, clear) of a section.
    /// </summary>
    public class ConfigurationElementCollection : IEnumerable<ConfigurationElement>
    {
        private readonly XElement parent;

        internal ConfigurationElementCollection(XElement parent)
        {
            this.parent = parent;
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            // The library checks the tag against the names that the collection's schema allows;
            // this stub accepts any name.
            return new ConfigurationElement(new XElement(elementTagName));
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            parent.Add(element.Element);
            return element;
        }

        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            XElement[] children = parent.Elements().ToArray();
            if (index < children.Length)
            {
                children[index].AddBeforeSelf(element.Element);
            }
            else
            {
                parent.Add(element.Element);
            }
            return element;
        }

        public void Remove(ConfigurationElement element)
        {
            element.Element.Remove();
        }

        public IEnumerator<ConfigurationElement> GetEnumerator()
        {
            // The library yields the effective entries, with entries inherited from parent
            // configuration files merged in and remove and clear already applied. This stub yields
            // the section's raw children, clear and remove elements included, and nothing
            // inherited.
            return parent.Elements().Select(e => new ConfigurationElement(e)).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
