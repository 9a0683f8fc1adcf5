// STAND-IN for the framework's System.Management (WMI), which throws NotImplementedException under Mono.
// Only what the web logon calls: the Win32_ComputerSystem object of this machine, whose "domain" is
// this machine's DNS domain, or WORKGROUP when it has none.
using System.Collections.Generic;
using System.Net;

namespace System.Management
{
    public class ManagementObject : IDisposable
    {
        private readonly string path;
        private Dictionary<string, object> properties;

        /// <summary>
        /// A path such as Win32_ComputerSystem.Name='MACHINE'.
        /// </summary>
        public ManagementObject(string path)
        {
            this.path = path;
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }

        /// <summary>
        /// Reads the object's properties; an object other than this machine's computer system is
        /// not found.
        /// </summary>
        public void Get()
        {
            string expected = "Win32_ComputerSystem.Name='" + Environment.MachineName + "'";
            if (!string.Equals(path, expected, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Not found: " + path);
            }
            string domain = DnsDomain();
            properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "Name", Environment.MachineName },
                { "domain", string.IsNullOrEmpty(domain) ? "WORKGROUP" : domain },
            };
        }

        /// <summary>
        /// The part of this machine's fully qualified name after its host name, as hostname -d gives.
        /// </summary>
        private static string DnsDomain()
        {
            try
            {
                string fullName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                int dot = fullName.IndexOf('.');
                return dot < 0 ? null : fullName.Substring(dot + 1);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
        }
    }
}
