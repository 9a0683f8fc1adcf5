/*
 * Drives the configuration wizard on its own UI thread through WizardSession, with each test first
 * calling FreshMachine to clear the agent key and copy a fresh IIS configuration. Parallel runs
 * are turned off for the whole assembly. FreshMachine deletes a shared registry subtree and resets
 * the process-wide IIS_APPHOST_CONFIG variable, so tests running at the same time would overwrite
 * each other's setup. The tests cover the walk from the welcome page through mode choice to the
 * site and group lists, Cancel asking before it closes without writing anything, and a principal
 * outside Administrators being turned away.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Gui.Wizard;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AuthAnvilConfigurationTool.Tests
{
    public class WizardStartTests
    {
        [Fact]
        public void WelcomeModesSitesAndGroups()
        {
            WizardSession.FreshMachine();
            // Seeds site 1's reports directory and site 2 as already protected, each key holding
            // only a ServiceUrl; the expected rows below show site 2, Intranet, tagged
            // {protected}.
            foreach (string protectedKey in new[] { @"\1\reports", @"\2" })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WizardSession.ConfigKey + protectedKey))
                {
                    key.SetValue("ServiceUrl", "http://127.0.0.1:1/TokenValidator.asmx");
                }
            }
            using (var wizard = new WizardSession())
            {
                Assert.True(wizard.WaitShown());
                // Control fetches the page on the UI thread, and the outer Get reads its PageTitle
                // there too.
                Assert.Equal("AuthAnvil Web Logon Agent Configuration Wizard", wizard.Get(() => wizard.Control<InfoPage>("infoPage1").PageTitle));
                Assert.True(wizard.Control<WizardPage>("wp0_Main").Visible);

                wizard.Click("btnNext");
                Assert.True(wizard.Control<WizardPage>("wp1_WebSiteSelect").Visible);
                Assert.Equal("Protect Or Unprotect A Website ", wizard.Control<Header>("header1").Title);
                // Next stays disabled until one of the mode radio buttons is checked.
                Assert.False(wizard.Control<Button>("btnNext").Enabled);
                RadioButton protect = wizard.Control<RadioButton>("radioButton1");
                wizard.Do(() => protect.Checked = true);
                Assert.True(wizard.Control<Button>("btnNext").Enabled);

                wizard.Click("btnNext");
                ListView sites = wizard.Control<ListView>("lst_UnprotectedSites");
                // Each row is the item text, trimmed, then '|' and the second column; child
                // entries carry a leading "-> ".
                string[] rows = wizard.Get(() => sites.Items.Cast<ListViewItem>().Select(i => i.Text.Trim() + "|" + i.SubItems[1].Text).ToArray());
                Assert.Equal(new[]
                {
                    "WebSite|Default Web Site",
                    "-> Virtual Directory|localhost/Default Web Site/images",
                    "-> Application|localhost/Default Web Site/store",
                    "WebSite  {protected}|Intranet",
                }, rows);

                ComboBox groups = wizard.Control<ComboBox>("cb_AvailableGroups");
                string[] offered = wizard.Get(() => groups.Items.Cast<string>().ToArray());
                // The expected groups are the first colon-separated field of each /etc/group line,
                // plus Everyone; both sides are sorted because order is not compared.
                string[] localGroups = File.ReadAllLines("/etc/group").Select(l => l.Split(':')[0]).ToArray();
                Assert.True(localGroups.Concat(new[] { "Everyone" }).OrderBy(g => g).SequenceEqual(offered.OrderBy(g => g)));
            }
        }

        [Fact]
        public void CancelAsksNoKeepsYesClosesWithNothingWritten()
        {
            string dir = WizardSession.FreshMachine();
            string config = File.ReadAllText(Path.Combine(dir, "applicationHost.config"));
            using (var wizard = new WizardSession())
            {
                Assert.True(wizard.WaitShown());
                wizard.Click("btnNext");

                // ClickAsync is needed because the Cancel handler blocks in a message box until
                // Answer presses a button; Ended(2) returning false shows that the form is still
                // running after No.
                wizard.ClickAsync("btnCancel");
                WizardSession.Answer("Cancel Button Selected", "No");
                Assert.False(wizard.Ended(2));
                Assert.True(wizard.Control<WizardPage>("wp1_WebSiteSelect").Visible);

                wizard.ClickAsync("btnCancel");
                WizardSession.Answer("Cancel Button Selected", "Yes");
                Assert.True(wizard.Ended());
            }
            // After Yes, the config key must still be absent and the copied applicationHost.config
            // must be unchanged byte for byte.
            Assert.Null(Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey));
            Assert.Equal(config, File.ReadAllText(Path.Combine(dir, "applicationHost.config")));
        }

        [Fact]
        public void UserOutsideAdministratorsIsRefused()
        {
            WizardSession.FreshMachine();
            // The session sets this principal as the UI thread's CurrentPrincipal; WaitShown is
            // not called, and Answer polls the open forms for up to 30 seconds for the box.
            var nobody = new WindowsPrincipal(new WindowsIdentity((IntPtr)65534));
            using (var wizard = new WizardSession(nobody))
            {
                WizardSession.Answer("Insufficient Permissions", "OK");
                Assert.True(wizard.Ended());
            }
        }
    }
}
