/*
 * Runs the uninstaller's Main by reflection against a registry kept under a temp folder and a
 * per-test copy of the sample metabase. Each test then checks which ScriptMaps entries and which
 * agent keys are left. The static constructor sets MONO_REGISTRY_PATH before any instance touches
 * Registry. Each instance makes a fresh working folder, writes the metabase copy, points
 * IIS_METABASE at it and deletes the agent tree, so no test sees keys left by another. Protect
 * seeds site keys and RunMain calls Main. ScriptMaps reads one Location back. Parallel runs are
 * disabled because tests share environment variables, the current directory and the registry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using AuthAnvilConfiguration;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AAWebLogonUninstaller.Tests
{
    /// <summary>
    /// Runs the uninstaller's Main on a registry in a temp folder (MONO_REGISTRY_PATH) and a copy of
    /// the sample metabase whose AAWebLogon.dll entries name the uninstaller's folder, from another
    /// working directory.
    /// </summary>
    public class UninstallerTests : IDisposable
    {
        /// <summary>
        /// Each test asserts this tree is gone after Main, and the constructor deletes it first.
        /// </summary>
        private const string AgentKey = @"SOFTWARE\IxmeRix\AuthAnvilWebLogon";
        /// <summary>
        /// One folder per test run, shared by every test of the class because the field is static.
        /// The registry lives in its registry subfolder.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "aa-uninstaller-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Tests change the process-wide current directory, so the starting one is kept for Dispose
        /// to restore.
        /// </summary>
        private readonly string previousDirectory = Environment.CurrentDirectory;
        private readonly string metabase;
        private readonly string entry;

        static UninstallerTests()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        public UninstallerTests()
        {
            // A fresh folder per test, so aaWebLog.txt, read relative to the current directory,
            // holds only this test's log.
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            // Trimming the slash avoids a doubled separator when the path is joined with
            // \AAWebLogon.dll below.
            string installDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            entry = "*,\"" + installDir + "\\AAWebLogon.dll\",0,All";
            metabase = Path.Combine(dir, "MetaBase.xml");
            // Climbs five folders from the test output folder to the repository's stubs folder, so
            // it depends on the build output depth.
            string sample = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/System.DirectoryServices/MetaBase.xml"));
            File.WriteAllText(metabase, sample.Replace("@INSTALLDIR@", installDir));
            Environment.SetEnvironmentVariable("IIS_METABASE", metabase);
            // With false, an absent tree is no error, so the first test of a run also starts
            // clean.
            Registry.LocalMachine.DeleteSubKeyTree(AgentKey, false);
        }

        /// <summary>
        /// Only the directory is restored; the temp folders stay on disk.
        /// </summary>
        public void Dispose()
        {
            Environment.CurrentDirectory = previousDirectory;
        }

        [Fact]
        public void ProtectedEntriesLoseKeyAndScriptMapThenTreeIsDeleted()
        {
            Protect("1");
            Protect(@"2\hr");

            // Protects a site root and a nested directory. Afterward the unprotected reports
            // folder under site 1 still has the entry, which shows that removal follows the
            // registry keys and not the parent path.
            RunMain();

            Assert.Equal(new[] { ".asp,/srv/iis/asp.dll,5,GET,HEAD,POST" }, ScriptMaps("/LM/W3SVC/1/ROOT"));
            Assert.Empty(ScriptMaps("/LM/W3SVC/2/ROOT/hr"));
            Assert.Equal(new[] { entry }, ScriptMaps("/LM/W3SVC/1/ROOT/reports"));
            Assert.Equal(new[] { ".asp,/srv/iis/asp.dll,5,GET,HEAD,POST" }, ScriptMaps("/LM/W3SVC/2/ROOT"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AgentKey));
        }

        [Fact]
        public void SiteKeyWithChildKeyIsLoggedAndEverySiteStillLosesItsScriptMap()
        {
            Protect("1");
            Protect(@"1\reports");
            Protect(@"2\hr");

            RunMain();

            // Deleting Config\1 throws because of its child key; that is logged and the loop goes on.
            Assert.DoesNotContain(entry, ScriptMaps("/LM/W3SVC/1/ROOT"));
            Assert.Empty(ScriptMaps("/LM/W3SVC/1/ROOT/reports"));
            Assert.Empty(ScriptMaps("/LM/W3SVC/2/ROOT/hr"));
            // The log is written relative to the current directory, which the constructor set to
            // this test's own folder.
            Assert.Contains(@"Config\1 with the following exception", File.ReadAllText("aaWebLog.txt"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AgentKey));
        }

        [Fact]
        public void ListsWithoutTrailingSemicolonOrWithEmptyPiecesAreSaved()
        {
            // Lists written with a doubled separator, an inner value and no trailing semicolon, to
            // check how they are stored.
            Protect("1", "10.0.0.5;;10.0.0.6", "Administrators;x;Everyone");

            var read = new System.Collections.Generic.List<AAlogonRegistryContainer>();
            RegistryOperations.ReadALLAAConfigRegistryKeys(out read);

            Assert.Equal("10.0.0.5;10.0.0.6;", read[0].WhiteListedIPs);
            Assert.Equal("Administrators;Everyone;", read[0].AuthorizedGroups);
        }

        [Fact]
        public void KeyWithoutServiceUrlIsNotProtected()
        {
            // A key with no values at all, so no ServiceURL.
            Registry.LocalMachine.CreateSubKey(GlobalConstants.HKLM_SK_AAWEBAGENT_CONFIG + @"\1").Close();

            RunMain();

            Assert.Contains(entry, ScriptMaps("/LM/W3SVC/1/ROOT"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AgentKey));
        }

        [Fact]
        public void UnreadableIisLeavesScriptMapsButDeletesTheTree()
        {
            Protect("1");
            // Points IIS_METABASE at a file that does not exist, so Main cannot read IIS but must
            // still delete the registry tree.
            Environment.SetEnvironmentVariable("IIS_METABASE", metabase + ".missing");

            RunMain();

            Assert.Contains(entry, ScriptMaps("/LM/W3SVC/1/ROOT"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AgentKey));
        }

        [Fact]
        public void AbsentAgentKeyIsNoError()
        {
            // The constructor already deleted the agent tree, so Main runs with nothing to remove.
            RunMain();

            Assert.Contains(entry, ScriptMaps("/LM/W3SVC/1/ROOT"));
        }

        /// <summary>
        /// Writes the key as the wizard does, with empty address and group lists unless given.
        /// </summary>
        private static void Protect(string relativeKey, string addresses = null, string groups = null)
        {
            // Fields not set here are left at their defaults.
            RegistryOperations.CreateWebSiteRegistryKeys(new AAlogonRegistryContainer
            {
                RegistryKeyPath = GlobalConstants.HKLM_FULLYQUALIFIED_CONFIGPATH + @"\" + relativeKey,
                ServiceURL = "http://127.0.0.1:1/TokenValidator.asmx",
                SessionTimeOut = "20",
                WhiteListedIPs = addresses,
                AuthorizedGroups = groups,
            });
        }

        private static void RunMain()
        {
            // Main is static and non-public. Exceptions it throws reach the test wrapped in
            // TargetInvocationException.
            typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
        }

        private string[] ScriptMaps(string location)
        {
            // Takes the first element with a matching Location. An unknown location throws, so a
            // mistyped path fails the test instead of reading as empty.
            foreach (XElement element in XDocument.Load(metabase).Descendants())
            {
                if ((string)element.Attribute("Location") == location)
                {
                    // Entries are separated by newlines. A missing attribute gives an empty array.
                    string value = (string)element.Attribute("ScriptMaps") ?? "";
                    return value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            throw new ArgumentException(location);
        }
    }
}
