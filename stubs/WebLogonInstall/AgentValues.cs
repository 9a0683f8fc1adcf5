// STAND-IN for the installer's values, which nothing in this project writes, under
// HKLM\SOFTWARE\IxmeRix\AuthAnvilWebLogon: IX, the agent's GUID (kept once made), and the
// impersonation account IMPU / IMPP (its password protected with ProtectedData, LocalMachine scope,
// entropy "1", as AAImpersonationContainer.DecryptUserPass reads it), written through the web
// logon's own RegistryOperations.CreateImpUserRegistryKeys. start.sh runs it with Mono's csharp for
// the account it creates: AA_IMP_USER, AA_IMP_PASSWORD, and AA_WEBLOGON_BIN, the site's bin folder.
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

using (RegistryKey agent = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IxmeRix\AuthAnvilWebLogon"))
{
    if (agent.GetValue("IX") == null)
    {
        agent.SetValue("IX", Guid.NewGuid().ToString("B").ToUpper());
    }
}
byte[] password = ProtectedData.Protect(Encoding.UTF8.GetBytes(Environment.GetEnvironmentVariable("AA_IMP_PASSWORD")), Encoding.UTF8.GetBytes("1"), DataProtectionScope.LocalMachine);
Assembly webLogon = Assembly.LoadFrom(Environment.GetEnvironmentVariable("AA_WEBLOGON_BIN") + "/AuthAnvilWebLogon.dll");
MethodInfo createImpUserRegistryKeys = webLogon.GetType("AuthAnvilWebLogon.RegistryOperations").GetMethod("CreateImpUserRegistryKeys");
object written = createImpUserRegistryKeys.Invoke(null, new object[] { Environment.GetEnvironmentVariable("AA_IMP_USER"), password });
