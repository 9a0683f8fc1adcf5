/*
 * UI tests drive the configuration wizard through WizardSession, which the tests use to act on
 * controls (Do, Get, Click) and to answer message boxes by title. Each test starts from
 * WizardSession.FreshMachine and may seed keys with Protect. It walks the pages through
 * StartInMode, Select, Type, EnterAddress and AddGroup, then checks the registry values under
 * ConfigKey, the handler in the site's web.config and the isapiCgiRestriction list in
 * applicationHost.config. ClickAsync is used wherever the click opens a modal box, so the
 * following Answer can dismiss it; Click is used everywhere else. A few tests call
 * RegistryOperations and IPControlControl directly, without the form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AuthAnvilConfiguration;
using IxmeRix.Tools.IIS7;
using Microsoft.Win32;
using Xunit;

namespace AuthAnvilConfigurationTool.Tests
{
    public class WizardFinishTests
    {
        private const string ServiceUrl = "http://127.0.0.1:8080/TokenValidator/TokenValidator.asmx";
        /// <summary>
        /// The backslash form that the handler and restriction entries are compared against.
        /// </summary>
        private static readonly string DllPath = Application.StartupPath + @"\AAWebLogon.dll";

        [Fact]
        public void ProtectSiteRootWalkingEveryPage()
        {
            // The returned folder holds the wwwroot tree and applicationHost.config that are read
            // at the end.
            string dir = WizardSession.FreshMachine();
            using (RegistryKey anvil = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\IxmeRix\AnvilCOM"))
            {
                // Seeded so the assertion below can check that the service URL box is filled from
                // this value.
                anvil.SetValue("KeepAliveUrl", ServiceUrl);
            }
            using (var wizard = new WizardSession())
            {
                StartInMode(wizard, "radioButton1");
                Select(wizard, "lst_UnprotectedSites", "Default Web Site");

                Assert.Equal(ServiceUrl, wizard.Control<TextBox>("txt_AAServiceUrl").Text);
                Type(wizard, "txt_SiteID", "7");
                Type(wizard, "txt_SecondaryServiceURL", "http://127.0.0.1:8081/TokenValidator/TokenValidator.asmx");
                Type(wizard, "txt_SecondarySiteID", "8");
                wizard.Click("btnNext");

                EnterAddress(wizard, "10", "0", "0", "5");
                wizard.Click("btn_AddIP");
                // The same address a second time raises the duplicate box, so the click is made
                // async and answered.
                EnterAddress(wizard, "10", "0", "0", "5");
                wizard.ClickAsync("btn_AddIP");
                WizardSession.Answer("Duplicate IP Address Detected", "OK");
                // An out-of-range octet leaves the box empty and disables Add.
                Type(wizard, "txt_IPOne", "300");
                Assert.Equal("", wizard.Control<TextBox>("txt_IPOne").Text);
                Assert.False(wizard.Control<Button>("btn_AddIP").Enabled);
                EnterAddress(wizard, "10", "0", "0", "250");
                CheckBox range = wizard.Control<CheckBox>("chk_UseIPRange");
                wizard.Do(() => range.Checked = true);
                // Range 250 to 254 adds five addresses. Removing 252 then leaves the list asserted
                // below.
                Type(wizard, "txt_ToIpFour", "254");
                wizard.Click("btn_AddIP");
                ListBox addresses = wizard.Control<ListBox>("lst_AllowedIPs");
                wizard.Do(() => addresses.SetSelected(addresses.Items.IndexOf("10.0.0.252"), true));
                wizard.Click("btn_RemoveIp");
                Assert.Equal(new[] { "10.0.0.5", "10.0.0.250", "10.0.0.251", "10.0.0.253", "10.0.0.254" }, wizard.Get(() => addresses.Items.Cast<string>().ToArray()));
                wizard.Click("btnNext");

                ListBox groups = wizard.Control<ListBox>("lst_AllowedGroups");
                // The group list starts as Everyone, and adding Administrators replaces it rather
                // than joining it.
                Assert.Equal(new[] { "Everyone" }, wizard.Get(() => groups.Items.Cast<string>().ToArray()));
                AddGroup(wizard, "Administrators");
                Assert.Equal(new[] { "Administrators" }, wizard.Get(() => groups.Items.Cast<string>().ToArray()));
                wizard.Click("btnNext");

                Assert.Equal("Protection will be added", wizard.Control<Label>("label5").Text);
                Assert.Equal("Finish", wizard.Control<Button>("btnNext").Text);
                wizard.Click("btnNext");
                Assert.True(wizard.Ended());
            }

            // Default Web Site is stored under key 1. List values come back as multi-strings with
            // one semicolon-ended item each. SessionTimeout is 20 even though the test never typed
            // it.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1"))
            {
                Assert.Equal(new[] { "Administrators;" }, key.GetValue("AuthorizedGroups"));
                Assert.Equal(ServiceUrl, key.GetValue("ServiceUrl"));
                Assert.Equal("http://127.0.0.1:8081/TokenValidator/TokenValidator.asmx", key.GetValue("SecondaryServiceUrl"));
                Assert.Equal("7", key.GetValue("SiteID"));
                Assert.Equal("8", key.GetValue("SecondarySiteID"));
                Assert.Equal("20", key.GetValue("SessionTimeout"));
                Assert.Equal(new[] { "10.0.0.5;", "10.0.0.250;", "10.0.0.251;", "10.0.0.253;", "10.0.0.254;" }, key.GetValue("WhiteListedIps"));
            }
            // Only the first handler is checked.
            XElement handler = XDocument.Load(Path.Combine(dir, "wwwroot/default/web.config")).Root.Element("system.webServer").Element("handlers").Elements().First();
            Assert.Equal("AuthAnvilWebLogon", (string)handler.Attribute("name"));
            Assert.Equal("IsapiModule", (string)handler.Attribute("modules"));
            Assert.Equal(DllPath, (string)handler.Attribute("scriptProcessor"));
            // Single fails if more than one restriction entry was written.
            XElement restriction = XDocument.Load(Path.Combine(dir, "applicationHost.config")).Descendants("isapiCgiRestriction").Single().Elements("add").Single();
            Assert.Equal(DllPath, (string)restriction.Attribute("path"));
            Assert.Equal("true", (string)restriction.Attribute("allowed"));
        }

        [Fact]
        public void ProtectVirtualDirectoryWhenAnotherSiteIsProtected()
        {
            string dir = WizardSession.FreshMachine();
            // Another site is already protected before the wizard runs.
            Protect(@"\2", "10.1.1.1;", "Everyone;");
            using (var wizard = new WizardSession())
            {
                StartInMode(wizard, "radioButton1");
                Select(wizard, "lst_UnprotectedSites", "localhost/Default Web Site/reports");
                // With no KeepAliveUrl seeded, the box shows this URL.
                Assert.Equal("http://localhost/AuthAnvil/Sas.asmx", wizard.Control<TextBox>("txt_AAServiceUrl").Text);
                // Four Nexts: the URL page, the address page, the group page, then Finish on the
                // summary page.
                wizard.Click("btnNext");
                wizard.Click("btnNext");
                wizard.Click("btnNext");
                wizard.Click("btnNext");
                Assert.True(wizard.Ended());
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1\reports"))
            {
                Assert.Equal(new[] { "Everyone;" }, key.GetValue("AuthorizedGroups"));
                // Only the count of address entries is checked, not their text.
                Assert.Single((string[])key.GetValue("WhiteListedIps"));
            }
            // Key 1 exists to hold reports but carries no values of its own.
            Assert.Empty(Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1").GetValueNames());
            Assert.Equal("AuthAnvilWebLogon", (string)XDocument.Load(Path.Combine(dir, "wwwroot/reports/web.config")).Descendants("handlers").Single().Elements().First().Attribute("name"));
            // Protecting the directory writes no web.config for the site root and adds no
            // restriction entry.
            Assert.False(File.Exists(Path.Combine(dir, "wwwroot/default/web.config")));
            Assert.Empty(XDocument.Load(Path.Combine(dir, "applicationHost.config")).Descendants("isapiCgiRestriction").Single().Elements());
        }

        [Fact]
        public void EditPrefillsRewritesAndResetsIis()
        {
            WizardSession.FreshMachine();
            Protect(@"\1", "10.0.0.5;10.0.0.6;", "Administrators;root;");
            string marker = Path.Combine(WizardSession.Root, "iisreset-" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(WizardSession.Root, "bin");
            Directory.CreateDirectory(bin);
            // A shell script named IISRESET is put first on PATH; it touches the marker file,
            // which proves a reset was started.
            File.WriteAllText(Path.Combine(bin, "IISRESET"), "#!/bin/sh\ntouch \"$AA_TEST_MARKER\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "IISRESET")).WaitForExit();
            Environment.SetEnvironmentVariable("AA_TEST_MARKER", marker);
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            using (var wizard = new WizardSession())
            {
                StartInMode(wizard, "radioButton2");
                Select(wizard, "lst_ProtectedSites", "Default Web Site");

                Assert.Equal(ServiceUrl, wizard.Control<TextBox>("txt_AAServiceUrl").Text);
                // Prefilled with the SiteID written by Protect.
                Assert.Equal("3", wizard.Control<TextBox>("txt_SiteID").Text);
                Type(wizard, "txt_SiteID", "4");
                wizard.Click("btnNext");
                ListBox addresses = wizard.Control<ListBox>("lst_AllowedIPs");
                Assert.Equal(new[] { "10.0.0.5", "10.0.0.6" }, wizard.Get(() => addresses.Items.Cast<string>().ToArray()));
                EnterAddress(wizard, "10", "0", "0", "7");
                wizard.Click("btn_AddIP");
                wizard.Click("btnNext");
                ListBox groups = wizard.Control<ListBox>("lst_AllowedGroups");
                Assert.Equal(new[] { "Administrators", "root" }, wizard.Get(() => groups.Items.Cast<string>().ToArray()));
                wizard.Click("btnNext");
                Assert.Equal("Protection will be modified", wizard.Control<Label>("label5").Text);

                wizard.ClickAsync("btnNext");
                // Answering Yes runs the IISRESET found on PATH.
                WizardSession.Answer("RESET IIS REQUIRED", "Yes");
                Assert.True(wizard.Ended());
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1"))
            {
                Assert.Equal("4", key.GetValue("SiteID"));
                // The new address is added after the two that were prefilled.
                Assert.Equal(new[] { "10.0.0.5;", "10.0.0.6;", "10.0.0.7;" }, key.GetValue("WhiteListedIps"));
                Assert.Equal(new[] { "Administrators;", "root;" }, key.GetValue("AuthorizedGroups"));
            }
            // Polls up to 50 × 100 ms, five seconds, because the marker may appear only after the
            // wizard has ended.
            for (int i = 0; i < 50 && !File.Exists(marker); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker));
        }

        [Fact]
        public void RemoveEmptiesASiteKeyAndDeletesADirectoryKey()
        {
            string dir = WizardSession.FreshMachine();
            Protect(@"\1", "", "Everyone;");
            Protect(@"\1\reports", "", "Everyone;");
            // The handler mappings are set directly so that removal has something to clear.
            IIS7_Operations.SetWebLogonHandlerMapping("Default Web Site", DllPath);
            IIS7_Operations.SetWebLogonHandlerMapping("Default Web Site", "reports", DllPath);

            RemoveProtection("Default Web Site");
            // The site key keeps its reports child, so it is emptied rather than deleted.
            Assert.Empty(Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1").GetValueNames());
            Assert.NotNull(Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1\reports"));
            Assert.Empty(XDocument.Load(Path.Combine(dir, "wwwroot/default/web.config")).Descendants("handlers").Single().Elements());

            RemoveProtection("localhost/Default Web Site/reports");
            // A key for a directory is deleted outright.
            Assert.Null(Registry.LocalMachine.OpenSubKey(WizardSession.ConfigKey + @"\1\reports"));
            Assert.Empty(XDocument.Load(Path.Combine(dir, "wwwroot/reports/web.config")).Descendants("handlers").Single().Elements());
        }

        [Fact]
        public void AddressRangeCapAndEveryoneRules()
        {
            WizardSession.FreshMachine();
            using (var wizard = new WizardSession())
            {
                StartInMode(wizard, "radioButton1");
                Select(wizard, "lst_UnprotectedSites", "Intranet");
                wizard.Click("btnNext");

                // Typing 05 leaves 0 in the box.
                Type(wizard, "txt_IPTwo", "05");
                Assert.Equal("0", wizard.Control<TextBox>("txt_IPTwo").Text);
                CheckBox range = wizard.Control<CheckBox>("chk_UseIPRange");
                EnterAddress(wizard, "10", "0", "0", "9");
                wizard.Do(() => range.Checked = true);
                // A range from 9 to 9 is refused as invalid, and nothing is added.
                Type(wizard, "txt_ToIpFour", "9");
                wizard.ClickAsync("btn_AddIP");
                WizardSession.Answer("Invalid Range Detected", "OK");
                ListBox addresses = wizard.Control<ListBox>("lst_AllowedIPs");
                Assert.Equal(0, wizard.Get(() => addresses.Items.Count));

                wizard.Do(() =>
                {
                    for (int i = 0; i < 1497; i++)
                    {
                        addresses.Items.Add("10.1." + (i / 200) + "." + (i % 200 + 1));
                    }
                });
                EnterAddress(wizard, "10", "0", "0", "1");
                wizard.Do(() => range.Checked = true);
                // Range 1 to 5 would exceed the cap. Only 1, 2 and 3 fit (1497 + 3 = 1500) before
                // the box, so the last item is 10.0.0.3.
                Type(wizard, "txt_ToIpFour", "5");
                wizard.ClickAsync("btn_AddIP");
                WizardSession.Answer("Too many white listed Ips", "OK");
                Assert.Equal(1500, wizard.Get(() => addresses.Items.Count));
                Assert.Equal("10.0.0.3", wizard.Get(() => addresses.Items[1499]));
                EnterAddress(wizard, "10", "0", "0", "200");
                // A single address at the cap is refused too.
                wizard.ClickAsync("btn_AddIP");
                WizardSession.Answer("Too many white listed Ips", "OK");
                Assert.Equal(1500, wizard.Get(() => addresses.Items.Count));
                wizard.Click("btnNext");

                ListBox groups = wizard.Control<ListBox>("lst_AllowedGroups");
                AddGroup(wizard, "root");
                AddGroup(wizard, "Administrators");
                // Groups keep the order they were added in.
                Assert.Equal(new[] { "root", "Administrators" }, wizard.Get(() => groups.Items.Cast<string>().ToArray()));
                AddGroup(wizard, "Everyone");
                // Adding Everyone replaces every other group.
                Assert.Equal(new[] { "Everyone" }, wizard.Get(() => groups.Items.Cast<string>().ToArray()));
            }
        }

        [Fact]
        public void OctetRules()
        {
            string rest;
            // The out value holds the part before the period.
            Assert.True(IPControlControl.CheckForPeriod("12.3", out rest));
            Assert.Equal("12", rest);
            // The first octet takes 1 to 255, the second and third take 0, and the fourth takes 1
            // to 254. Non-digits, four digits and empty text are refused.
            Assert.False(IPControlControl.CheckFirstOctet("0"));
            Assert.True(IPControlControl.CheckFirstOctet("255"));
            Assert.False(IPControlControl.CheckFirstOctet("256"));
            Assert.True(IPControlControl.CheckSecondOctet("0"));
            Assert.True(IPControlControl.CheckThirdOctet("0"));
            Assert.False(IPControlControl.CheckThirdOctet("x"));
            Assert.False(IPControlControl.CheckFourthOctet("0"));
            Assert.True(IPControlControl.CheckFourthOctet("254"));
            Assert.False(IPControlControl.CheckFourthOctet("255"));
            Assert.False(IPControlControl.CheckSecondOctet("0010"));
            Assert.False(IPControlControl.CheckFirstOctet(""));
        }

        [Fact]
        public void RegistryListsRoundTripThroughCreateAndRead()
        {
            WizardSession.FreshMachine();
            Protect(@"\1", "10.0.0.5;10.0.0.6;", "Administrators;root;");
            Protect(@"\1\reports", null, null);
            Protect(@"\2", "10.0.0.9;", "Everyone;");
            // Null lists, and lists with empty pieces or no trailing semicolon, check how they are
            // stored and read back.
            Protect(@"\2\hr", "10.0.0.7;;10.0.0.8", "Administrators;x;root");

            var read = new System.Collections.Generic.List<AAlogonRegistryContainer>();
            RegistryOperations.ReadALLAAConfigRegistryKeys(out read);

            // Names are upper-cased before comparing.
            string[] names = read.Select(r => r.RegistryKeyPath.Split('\\').Last().ToUpper()).ToArray();
            int site = Array.IndexOf(names, "1");
            Assert.Equal(new[] { "1", "2", "HR", "REPORTS" }, names.OrderBy(n => n).ToArray());
            // A directory key is read right after its site key, with the next RegistryKeyIndex.
            Assert.Equal("REPORTS", names[site + 1]);
            Assert.Equal("10.0.0.5;10.0.0.6;", read[site].WhiteListedIPs);
            Assert.Equal("Administrators;root;", read[site].AuthorizedGroups);
            Assert.Equal("3", read[site].SiteID);
            // Null lists read back as empty strings.
            Assert.Equal("", read[site + 1].WhiteListedIPs);
            Assert.Equal("", read[site + 1].AuthorizedGroups);
            Assert.Equal(read[site].RegistryKeyIndex + 1, read[site + 1].RegistryKeyIndex);
            int directory = Array.IndexOf(names, "HR");
            Assert.Equal("10.0.0.7;10.0.0.8;", read[directory].WhiteListedIPs);
            Assert.Equal("Administrators;root;", read[directory].AuthorizedGroups);
        }

        /// <summary>
        /// relativeKey starts with a backslash here, and SiteID is always 3.
        /// </summary>
        private static void Protect(string relativeKey, string addresses, string groups)
        {
            RegistryOperations.CreateWebSiteRegistryKeys(new AAlogonRegistryContainer
            {
                RegistryKeyPath = GlobalConstants.HKLM_FULLYQUALIFIED_CONFIGPATH + relativeKey,
                ServiceURL = ServiceUrl,
                SecondaryServiceURL = "",
                SiteID = "3",
                SecondarySiteID = "",
                SessionTimeOut = "20",
                WhiteListedIPs = addresses,
                AuthorizedGroups = groups,
            });
        }

        private static void RemoveProtection(string entry)
        {
            using (var wizard = new WizardSession())
            {
                StartInMode(wizard, "rb_RemoveProtection");
                Select(wizard, "lst_ProtectedSites", entry);
                Assert.Equal("Protection will be removed", wizard.Control<Label>("label5").Text);
                wizard.ClickAsync("btnNext");
                // Answering No skips the IIS reset.
                WizardSession.Answer("RESET IIS REQUIRED", "No");
                Assert.True(wizard.Ended());
            }
        }

        /// <summary>
        /// Waits for the welcome page, goes to the mode page, picks the mode and goes on.
        /// </summary>
        private static void StartInMode(WizardSession wizard, string radioButton)
        {
            Assert.True(wizard.WaitShown());
            wizard.Click("btnNext");
            RadioButton mode = wizard.Control<RadioButton>(radioButton);
            wizard.Do(() => mode.Checked = true);
            wizard.Click("btnNext");
        }

        /// <summary>
        /// Selects the row whose path column reads entry, then goes on with Next.
        /// </summary>
        private static void Select(WizardSession wizard, string listView, string entry)
        {
            ListView list = wizard.Control<ListView>(listView);
            // Column 1 holds the path. Single throws unless exactly one row matches.
            wizard.Do(() => list.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == entry).Selected = true);
            // Next is enabled only once a row is selected.
            Assert.True(wizard.Control<Button>("btnNext").Enabled);
            wizard.Click("btnNext");
        }

        private static void Type(WizardSession wizard, string textBox, string text)
        {
            TextBox box = wizard.Control<TextBox>(textBox);
            wizard.Do(() => box.Text = text);
        }

        /// <summary>
        /// Exactly four octets are expected, in box order.
        /// </summary>
        private static void EnterAddress(WizardSession wizard, params string[] octets)
        {
            string[] boxes = { "txt_IPOne", "txt_IPTwo", "txt_IPThree", "txt_IPFour" };
            for (int i = 0; i < 4; i++)
            {
                Type(wizard, boxes[i], octets[i]);
            }
        }

        private static void AddGroup(WizardSession wizard, string group)
        {
            ComboBox available = wizard.Control<ComboBox>("cb_AvailableGroups");
            // The group is picked by value, so it must already be in the list.
            wizard.Do(() => available.SelectedItem = group);
            wizard.Click("btn_AddGroup");
        }
    }
}
