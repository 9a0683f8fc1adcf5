// STAND-IN for the framework's System.DirectoryServices (ADSI), which under Mono speaks LDAP only.
// Only the members that the three parts call. Its providers on this Linux machine:
//   IIS://localhost/w3svc[/<id>[/root[/<dir>]]]  an IIS 6 metabase file (MetaBase.xml format: elements
//       with a Location attribute, multi-valued properties one value per line). Its place is the
//       setting IIS_METABASE (environment), default /etc/iis/MetaBase.xml. CommitChanges writes it back.
//   WinNT://<machine>,Computer and WinNT://<machine>/<name>  this machine's real /etc/group and
//       /etc/passwd: groups (class Group) and users (class User); Invoke("members") gives a group's members.
//   LDAP:// and DirectorySearcher  no domain controller exists here, so binding and searching fail
//       as they do on a machine outside any domain.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        private readonly string path;
        private DirectoryNode node;
        private PropertyCollection properties;

        public DirectoryEntry(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Wraps a native directory object, such as one member handed out by Invoke("members").
        /// </summary>
        public DirectoryEntry(object adsObject)
        {
            this.node = (DirectoryNode)adsObject;
        }

        public string Name
        {
            get { return Node.Name; }
        }

        public string SchemaClassName
        {
            get { return Node.SchemaClassName; }
        }

        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(Node.Children()); }
        }

        public PropertyCollection Properties
        {
            get
            {
                if (properties == null)
                {
                    properties = new PropertyCollection(Node.ReadProperties());
                }
                return properties;
            }
        }

        public void CommitChanges()
        {
            Node.Commit(Properties.Values);
        }

        public object Invoke(string methodName, params object[] args)
        {
            // The arguments are ignored here, whereas ADSI passes them to the named method of the
            // native object.
            return Node.Invoke(methodName);
        }

        /// <summary>
        /// This is empty here; the framework's DirectoryEntry releases its native ADSI object.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Binds on first use, as ADSI does.
        /// </summary>
        private DirectoryNode Node
        {
            get
            {
                if (node == null)
                {
                    node = DirectoryNode.Open(path);
                }
                return node;
            }
        }
    }

    public class DirectoryEntries : IEnumerable
    {
        private readonly List<DirectoryNode> nodes;

        internal DirectoryEntries(IEnumerable<DirectoryNode> nodes)
        {
            this.nodes = nodes.ToList();
        }

        public IEnumerator GetEnumerator()
        {
            return nodes.Select(n => new DirectoryEntry((object)n)).GetEnumerator();
        }
    }

    public class PropertyCollection
    {
        internal readonly Dictionary<string, PropertyValueCollection> Values;

        internal PropertyCollection(Dictionary<string, List<object>> values)
        {
            Values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, List<object>> pair in values)
            {
                Values[pair.Key] = new PropertyValueCollection(pair.Value);
            }
        }

        /// <summary>
        /// A property the object does not hold comes back empty; values added to it are written by
        /// CommitChanges.
        /// </summary>
        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection values;
                if (!Values.TryGetValue(propertyName, out values))
                {
                    values = new PropertyValueCollection(new List<object>());
                    Values[propertyName] = values;
                }
                return values;
            }
        }

        public int Count
        {
            get { return Values.Count(v => v.Value.Count > 0); }
        }

        public ICollection PropertyNames
        {
            get { return Values.Where(v => v.Value.Count > 0).Select(v => v.Key).ToList(); }
        }
    }

    public class PropertyValueCollection : IEnumerable
    {
        internal readonly List<object> Items;

        internal PropertyValueCollection(List<object> items)
        {
            Items = items;
        }

        /// <summary>
        /// Null when empty, the value itself when single, an array when multi-valued.
        /// </summary>
        public object Value
        {
            get
            {
                if (Items.Count == 0)
                {
                    return null;
                }
                return Items.Count == 1 ? Items[0] : Items.ToArray();
            }
        }

        public object this[int index]
        {
            get { return Items[index]; }
        }

        public int Count
        {
            get { return Items.Count; }
        }

        public int Add(object value)
        {
            Items.Add(value);
            return Items.Count - 1;
        }

        public void Remove(object value)
        {
            Items.Remove(value);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    /// <summary>
    /// Searches need a domain controller, and none exists here: FindAll fails as it does on a machine
    /// outside any domain.
    /// </summary>
    public class DirectorySearcher : IDisposable
    {
        public DirectorySearcher(string filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// The root names the domain to search; with no domain controller, each root fails alike.
        /// </summary>
        public DirectorySearcher(DirectoryEntry searchRoot, string filter)
            : this(filter)
        {
        }

        public string Filter { get; set; }

        public SearchResultCollection FindAll()
        {
            throw DirectoryNode.NoDomain();
        }

        public void Dispose()
        {
        }
    }

    public class SearchResultCollection : IEnumerable, IDisposable
    {
        private readonly List<SearchResult> results = new List<SearchResult>();

        internal SearchResultCollection()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return results.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class SearchResult
    {
        internal SearchResult()
        {
        }

        public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
    }

    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, ResultPropertyValueCollection> values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal ResultPropertyCollection()
        {
        }

        public ResultPropertyValueCollection this[string name]
        {
            get
            {
                ResultPropertyValueCollection result;
                return values.TryGetValue(name, out result) ? result : new ResultPropertyValueCollection();
            }
        }
    }

    public class ResultPropertyValueCollection : IEnumerable
    {
        private readonly List<object> items = new List<object>();

        internal ResultPropertyValueCollection()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// One object of a provider: what a DirectoryEntry is bound to.
    /// </summary>
    internal abstract class DirectoryNode
    {
        public abstract string Name { get; }

        public abstract string SchemaClassName { get; }

        public virtual IEnumerable<DirectoryNode> Children()
        {
            return Enumerable.Empty<DirectoryNode>();
        }

        public abstract Dictionary<string, List<object>> ReadProperties();

        /// <summary>
        /// No WinNT object here overrides this, so CommitChanges on a user, group or computer
        /// always throws. The real WinNT provider lets writable properties, such as a user's
        /// description, be saved.
        /// </summary>
        public virtual void Commit(Dictionary<string, PropertyValueCollection> properties)
        {
            throw new COMException("The directory property cannot be changed.", unchecked((int)0x8000500D));
        }

        public virtual object Invoke(string methodName)
        {
            throw new COMException("Unknown name.", unchecked((int)0x80020006));
        }

        public static DirectoryNode Open(string path)
        {
            int colon = path.IndexOf("://", StringComparison.Ordinal);
            string scheme = colon < 0 ? path : path.Substring(0, colon);
            string rest = colon < 0 ? "" : path.Substring(colon + 3);
            switch (scheme.ToUpperInvariant())
            {
                case "IIS":
                    return MetabaseNode.Bind(rest);
                case "WINNT":
                    return LocalAccountNode.Bind(rest);
                case "LDAP":
                    throw NoDomain();
                default:
                    throw new COMException("Unknown error (0x80005000)", unchecked((int)0x80005000));
            }
        }

        public static COMException NoDomain()
        {
            return new COMException("The specified domain either does not exist or could not be contacted.", unchecked((int)0x8007054B));
        }

        public static COMException NotFound()
        {
            return new COMException("The system cannot find the path specified.", unchecked((int)0x80070003));
        }

        /// <summary>
        /// Checks that a path names this machine.
        /// </summary>
        public static void CheckLocalMachine(string host)
        {
            // The real providers reach a remote host by name. This stub accepts only localhost or
            // this machine's name and throws the network-path error for any other host.
            if (!string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("The network path was not found.", unchecked((int)0x80070035));
            }
        }
    }

    /// <summary>
    /// One key of the IIS 6 metabase file.
    /// </summary>
    internal class MetabaseNode : DirectoryNode
    {
        private readonly string file;
        private readonly XDocument document;
        private readonly XElement element;

        private MetabaseNode(string file, XDocument document, XElement element)
        {
            this.file = file;
            this.document = document;
            this.element = element;
        }

        public static string MetabaseFile
        {
            get { return Environment.GetEnvironmentVariable("IIS_METABASE") ?? "/etc/iis/MetaBase.xml"; }
        }

        public static MetabaseNode Bind(string rest)
        {
            int slash = rest.IndexOf('/');
            CheckLocalMachine(slash < 0 ? rest : rest.Substring(0, slash));
            string location = "/LM" + (slash < 0 ? "" : rest.Substring(slash)).TrimEnd('/');
            string file = MetabaseFile;
            XDocument document = XDocument.Load(file);
            XElement element = Keys(document).FirstOrDefault(e => string.Equals(Location(e), location, StringComparison.OrdinalIgnoreCase));
            if (element == null)
            {
                throw NotFound();
            }
            return new MetabaseNode(file, document, element);
        }

        public override string Name
        {
            get { return Location(element).Substring(Location(element).LastIndexOf('/') + 1); }
        }

        public override string SchemaClassName
        {
            get { return element.Name.LocalName; }
        }

        public override IEnumerable<DirectoryNode> Children()
        {
            string prefix = Location(element) + "/";
            return Keys(document)
                .Where(e => Location(e).StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && Location(e).IndexOf('/', prefix.Length) < 0)
                .Select(e => new MetabaseNode(file, document, e));
        }

        public override Dictionary<string, List<object>> ReadProperties()
        {
            // Every value is read as a string, and a multi-valued one is split at line breaks. The
            // real IIS provider returns values typed by the metabase schema, such as integers and
            // booleans.
            return element.Attributes()
                .Where(a => a.Name.LocalName != "Location")
                .ToDictionary(a => a.Name.LocalName, a => a.Value.Split('\n').Select(v => v.Trim()).Where(v => v.Length > 0).Cast<object>().ToList());
        }

        /// <summary>
        /// Writes every property back, a multi-valued one as one value per line, and saves the file.
        /// </summary>
        public override void Commit(Dictionary<string, PropertyValueCollection> properties)
        {
            foreach (KeyValuePair<string, PropertyValueCollection> property in properties)
            {
                List<object> values = property.Value.Items;
                element.SetAttributeValue(property.Key, values.Count == 0 ? null : string.Join("\n", values));
            }
            document.Save(file);
        }

        private static IEnumerable<XElement> Keys(XDocument document)
        {
            return document.Descendants().Where(e => e.Attribute("Location") != null);
        }

        private static string Location(XElement e)
        {
            return e.Attribute("Location").Value.TrimEnd('/');
        }
    }

    /// <summary>
    /// This machine, one of its groups or one of its users, as the WinNT provider shows them.
    /// </summary>
    internal class LocalAccountNode : DirectoryNode
    {
        private readonly string name;
        private readonly string schemaClassName;

        private LocalAccountNode(string name, string schemaClassName)
        {
            this.name = name;
            this.schemaClassName = schemaClassName;
        }

        public static LocalAccountNode Bind(string rest)
        {
            // The text after the comma, which names the object's class, is ignored here. A name
            // that matches a group binds as a group even when the path asks for a user, whereas
            // the real WinNT provider binds only an object of the named class.
            string[] parts = rest.Split(',');
            string[] names = parts[0].Split('/');
            CheckLocalMachine(names[0]);
            if (names.Length == 1)
            {
                return new LocalAccountNode(Environment.MachineName, "Computer");
            }
            string account = names[names.Length - 1];
            if (ReadFile("/etc/group").Any(g => g[0] == account))
            {
                return new LocalAccountNode(account, "Group");
            }
            if (ReadFile("/etc/passwd").Any(u => u[0] == account))
            {
                return new LocalAccountNode(account, "User");
            }
            throw new COMException("The group name could not be found.", unchecked((int)0x800708AC));
        }

        public override string Name
        {
            get { return name; }
        }

        public override string SchemaClassName
        {
            get { return schemaClassName; }
        }

        public override IEnumerable<DirectoryNode> Children()
        {
            if (schemaClassName != "Computer")
            {
                return base.Children();
            }
            // The real WinNT provider also lists the machine's services and other objects among a
            // computer's children; here only groups and users appear.
            return ReadFile("/etc/group").Select(g => new LocalAccountNode(g[0], "Group"))
                .Concat(ReadFile("/etc/passwd").Select(u => new LocalAccountNode(u[0], "User")))
                .ToList();
        }

        public override Dictionary<string, List<object>> ReadProperties()
        {
            // Only Name is given. Real WinNT users and groups carry more properties, such as
            // Description, which read back empty here.
            return new Dictionary<string, List<object>> { { "Name", new List<object> { name } } };
        }

        /// <summary>
        /// "members" of a group: the users listed in its /etc/group line and the users whose primary
        /// group it is.
        /// </summary>
        public override object Invoke(string methodName)
        {
            if (schemaClassName != "Group" || !string.Equals(methodName, "members", StringComparison.OrdinalIgnoreCase))
            {
                return base.Invoke(methodName);
            }
            string[] group = ReadFile("/etc/group").First(g => g[0] == name);
            IEnumerable<string> listed = group.Length > 3 ? group[3].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            IEnumerable<string> primary = ReadFile("/etc/passwd").Where(u => u.Length > 3 && u[3] == group[2]).Select(u => u[0]);
            // The members come back as a List of nodes rather than the native members object that
            // ADSI returns. Enumerating the result and wrapping each item with
            // DirectoryEntry(object) works in both.
            return listed.Concat(primary).Distinct().Select(u => new LocalAccountNode(u, "User")).ToList();
        }

        private static IEnumerable<string[]> ReadFile(string path)
        {
            return File.ReadAllLines(path).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(':'));
        }
    }
}
