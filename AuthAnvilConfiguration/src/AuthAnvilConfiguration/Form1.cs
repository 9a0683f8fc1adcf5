/*
 * Runs a multi-page wizard in which an administrator chooses to add, edit or remove logon
 * protection on an IIS web directory, then writes the result to the registry and IIS. On load it
 * checks for the built-in Administrators role and reads three things: the site list, the stored
 * registry configurations and the group names for the group combo. The flags IsNewSite and
 * removeProtection come from the mode page. Page Show handlers use those flags to set navControl's
 * next and previous pages. Close handlers hand navControl's page to the wizard through e.Page and
 * copy that page's values into summaryContainer. The Finish handler builds a registry container
 * from summaryContainer, calls the registry and IIS helpers, may start IISRESET, and ends the
 * application thread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using Gui.Wizard;
using System.Diagnostics;
using Scorpion = IxmeRix.Tools;
namespace AuthAnvilConfiguration
{
    /// <summary>
    /// Summary description for Form1.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        #region Designer Controls
            private System.ComponentModel.IContainer components;
            /// <summary>
            /// Hosts the eight pages in the order given to Pages.AddRange. Its NextEnabled flag is
            /// the only Next-button state the code changes, and it is set only through
            /// EnableNextButton and DisableNextButton.
            /// </summary>
            private Gui.Wizard.Wizard wizard1;
            /// <summary>
            /// Mode page holding the three radio buttons. Its CloseFromNext sends the wizard to
            /// whichever site list navControl names.
            /// </summary>
            private Gui.Wizard.WizardPage wp1_WebSiteSelect;
            private Gui.Wizard.WizardPage wp0_Main;
            private Gui.Wizard.WizardPage wp3_ProtectionSettings;
            /// <summary>
            /// Lists protected entries only, and serves both editing and removal. Its Show handlers
            /// read removeProtection to pick the next page.
            /// </summary>
            private Gui.Wizard.WizardPage wp2_OptB_ExistingSite;
            /// <summary>
            /// Lists entries for new protection. SetNavigationPages routes here only when IsNewSite
            /// is true.
            /// </summary>
            private Gui.Wizard.WizardPage wp2_OptA_NewSite;
            private Gui.Wizard.InfoPage infoPage1;
            private Gui.Wizard.Header header1;
            /// <summary>
            /// Edit mode. GetSelectionSetNewSiteParameter sets both IsNewSite and removeProtection
            /// to false while it is checked.
            /// </summary>
            private System.Windows.Forms.RadioButton radioButton2;
            /// <summary>
            /// New-site mode. GetSelectionSetNewSiteParameter sets IsNewSite true and
            /// removeProtection false while it is checked.
            /// </summary>
            private System.Windows.Forms.RadioButton radioButton1;
            private Gui.Wizard.WizardPage wp5_AuthorizedGroups;
            private Gui.Wizard.WizardPage wp4_IPOverride;
            private Gui.Wizard.WizardPage wp6_Summary;
            private Gui.Wizard.Header header7;
            private Gui.Wizard.Header header6;
            private Gui.Wizard.Header header5;
            private Gui.Wizard.Header header4;
            private Gui.Wizard.Header header3;
            private Gui.Wizard.Header header2;
            private System.Windows.Forms.Label lbl_FixedText;
            private System.Windows.Forms.Label lbl_SelectedUnprotectedSite;
            private System.Windows.Forms.Label lbl_SelectedProtectedSite;
            private System.Windows.Forms.Label label10;
            /// <summary>
            /// Primary service URL. It is filled from the registry on the settings page and copied
            /// to summaryContainer.WebServiceURL when that page closes forward.
            /// </summary>
            private System.Windows.Forms.TextBox txt_AAServiceUrl;
            /// <summary>
            /// Starts disabled. The octet handlers turn it on or off after each valid or invalid
            /// edit, and btn_AddIP_Click turns it off after every non-duplicate add attempt.
            /// </summary>
            private System.Windows.Forms.Button btn_AddIP;
            private System.Windows.Forms.Label lbl_SummaryDisplaySite;
            private System.Windows.Forms.Button btn_RemoveGroup;
            private System.Windows.Forms.Button btn_AddGroup;
            /// <summary>
            /// Filled once in LoadDomainLocations. The designer sets Sorted, so items appear
            /// alphabetically whatever their insertion order.
            /// </summary>
            private System.Windows.Forms.ComboBox cb_AvailableGroups;
            /// <summary>
            /// The groups written to summaryContainer.AllowedGroups when the groups page closes
            /// forward. Holding Everyone excludes all other entries through btn_AddGroup_Click.
            /// </summary>
            private System.Windows.Forms.ListBox lst_AllowedGroups;
            private System.Windows.Forms.Button btn_RemoveIp;
            private System.Windows.Forms.TextBox txt_IPOne;
            private System.Windows.Forms.Label label2;
            private System.Windows.Forms.Label label18;
            private System.Windows.Forms.Label label17;
            private System.Windows.Forms.TextBox txt_IPFour;
            private System.Windows.Forms.TextBox txt_IPThree;
            private System.Windows.Forms.TextBox txt_IPTwo;
            /// <summary>
            /// Holds the four from-address boxes. The panel, not a single box, is handed to
            /// IsValidFromIP and to DisplayToolTipError.
            /// </summary>
            private System.Windows.Forms.Panel pan_IPFrom;
            /// <summary>
            /// Hidden by the designer and shown only while chk_UseIPRange is checked. Its first
            /// three octets are labels, so only the last octet of a range end can be typed.
            /// </summary>
            private System.Windows.Forms.Panel pan_IPRangeTo;
            private System.Windows.Forms.Label label20;
            private System.Windows.Forms.Label label23;
            private System.Windows.Forms.Label label24;
            /// <summary>
            /// Last octet of the range end, with MaxLength 3 like the other octet boxes.
            /// btn_AddIP_Click parses it with Convert.ToInt16.
            /// </summary>
            private System.Windows.Forms.TextBox txt_ToIpFour;
            /// <summary>
            /// Starts disabled and is enabled and disabled together with btn_AddIP. Unchecking it
            /// hides pan_IPRangeTo through its CheckedChanged handler.
            /// </summary>
            private System.Windows.Forms.CheckBox chk_UseIPRange;
            private System.Windows.Forms.RadioButton rb_RemoveProtection;
            /// <summary>
            /// Single-select, full-row list. Each item's Tag holds a WebSiteIndex as text, which
            /// the selection handler parses back.
            /// </summary>
            private System.Windows.Forms.ListView lst_ProtectedSites;
            private System.Windows.Forms.ColumnHeader columnHeader1;
            private System.Windows.Forms.ColumnHeader columnHeader2;
            private System.Windows.Forms.Label lbl_ToIpThree;
            private System.Windows.Forms.Label lbl_ToIpTwo;
            private System.Windows.Forms.Label lbl_ToIpOne;
            private System.Windows.Forms.GroupBox groupBox1;
            private System.Windows.Forms.GroupBox groupBox2;
            private System.Windows.Forms.GroupBox groupBox3;
            private System.Windows.Forms.GroupBox groupBox6;
            private System.Windows.Forms.GroupBox groupBox7;
            /// <summary>
            /// Multi-select list of allowed addresses. btn_AddIP_Click caps it at 1500 entries, and
            /// the page's CloseFromNext joins it with ';'.
            /// </summary>
            private System.Windows.Forms.ListBox lst_AllowedIPs;
            private System.Windows.Forms.Label label3;
            private System.Windows.Forms.Label label5;
            private System.Windows.Forms.GroupBox groupBox5;
            private System.Windows.Forms.GroupBox groupBox8;
            /// <summary>
            /// MultiSelect is not turned off here, so several rows can be selected at once. The
            /// selection handler keeps the last one it reads.
            /// </summary>
            private System.Windows.Forms.ListView lst_UnprotectedSites;
            private System.Windows.Forms.ColumnHeader columnHeader3;
            private System.Windows.Forms.ColumnHeader columnHeader4;
            private System.Windows.Forms.GroupBox groupBox4;
            /// <summary>
            /// Copied to summaryContainer.WebServiceSecondaryURL. For an existing site it is loaded
            /// from the matching registry entry on the settings page.
            /// </summary>
            private System.Windows.Forms.TextBox txt_SecondaryServiceURL;
            private System.Windows.Forms.Label label1;
            /// <summary>
            /// Copied to summaryContainer.SiteID. For an existing site it is loaded from the
            /// matching registry entry.
            /// </summary>
            private System.Windows.Forms.TextBox txt_SiteID;
            private System.Windows.Forms.Label label4;
            /// <summary>
            /// Copied to summaryContainer.SecondarySiteID. It is loaded like txt_SiteID.
            /// </summary>
            private System.Windows.Forms.TextBox txt_SecondarySiteID;
        #endregion

        #region Instance Vars & Properties
            /// <summary>
            /// Each page's Close handlers route through navControl, and the Show handlers fill it
            /// in. The next and previous pages depend on the chosen mode.
            /// </summary>
            UINavController navControl = new UINavController();
            /// <summary>
            /// Collects each page's values as that page closes forward, and the Finish handler
            /// reads them from here. It is never replaced, so values from an earlier pass through a
            /// page stay until that page closes forward again.
            /// </summary>
            SummaryContainer summaryContainer = new SummaryContainer();

            /// <summary>
            /// Set together from the three mode buttons: new site, edit with both false, or remove.
            /// </summary>
            private bool IsNewSite;
            /// <summary>
            /// True only in remove mode. It sends wp2_OptB straight to the summary and picks the
            /// delete path in the Finish handler.
            /// </summary>
            private bool removeProtection;
            /// <summary>
            /// Set by LoadDomainLocations: true when domain security groups were loaded into the
            /// combo, false when local groups were.
            /// </summary>
            private bool loadDomainGroups;

            /// <summary>
            /// Site entries read once at load, and every later list build and lookup uses this
            /// snapshot. Protection added or removed during this run therefore does not show in it.
            /// </summary>
            private List<AALogonWebSiteContainer> webSiteList;
            /// <summary>
            /// Stored configurations read once at load. The settings page finds an entry by key
            /// path and records its RegistryKeyIndex, which the address and group pages then match.
            /// </summary>
            private List<AAlogonRegistryContainer> registryList;

            /// <summary>
            /// Holds the WebSiteIndex of the chosen row. Several places also use it as a position
            /// in webSiteList.
            /// </summary>
            private int selectedWebsiteIndex;
            //this is used to store the selected website from the register list,
            //which is needed so we can update the configuration with 
            // the correct container
            private int selectedRegContainerIndex;
        
            /// <summary>
            /// Domains returned by DomainUserGroups. A non-empty list makes LoadDomainLocations
            /// load domain groups instead of local ones.
            /// </summary>
            private ArrayList domainList = null;
            /// <summary>
            /// Groups offered in cb_AvailableGroups, added to the combo by their ToString() text.
            /// </summary>
            private ArrayList groupList = null;
            /// <summary>
            /// Created in LoadDomainLocations and used there for both the domain list and the group
            /// list.
            /// </summary>
            private DomainUserGroups domainUserGroups = null;

            /// <summary>
            /// Last result of CheckForPeriod in an octet handler. It only decides whether
            /// moveFocusNext is raised.
            /// </summary>
            private bool moveFocus = false;
            /// <summary>
            /// Counts reasons to move focus to the next octet box. It is reset to 0 once focus
            /// moves or an octet fails.
            /// </summary>
            private int moveFocusNext = 0;
            /// <summary>
            /// True while btn_AddIP_Click runs, so the octet TextChanged handlers ignore the text
            /// changes that method makes.
            /// </summary>
            private bool addButtonClicked = false;
        #endregion  //end consts

        #region Constructor and Deconstructor
        /// <summary>
        /// Only builds the controls. The admin check and all data loading happen later, in
        /// wizard1_Load.
        /// </summary>
        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // disposing is true when called through Dispose() rather than from finalization, and
            // only then are managed components released.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            // The base Form releases its own resources on both paths.
            base.Dispose( disposing );
        }

        #endregion //end constructors and destructor

        #region Windows Forms Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.wizard1 = new Gui.Wizard.Wizard();
            this.wp3_ProtectionSettings = new Gui.Wizard.WizardPage();
            this.label1 = new System.Windows.Forms.Label();
            this.txt_SiteID = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.txt_SecondaryServiceURL = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txt_AAServiceUrl = new System.Windows.Forms.TextBox();
            this.header4 = new Gui.Wizard.Header();
            this.wp4_IPOverride = new Gui.Wizard.WizardPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lst_AllowedIPs = new System.Windows.Forms.ListBox();
            this.btn_RemoveIp = new System.Windows.Forms.Button();
            this.header5 = new Gui.Wizard.Header();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btn_AddIP = new System.Windows.Forms.Button();
            this.chk_UseIPRange = new System.Windows.Forms.CheckBox();
            this.pan_IPRangeTo = new System.Windows.Forms.Panel();
            this.lbl_ToIpThree = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.lbl_ToIpTwo = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.lbl_ToIpOne = new System.Windows.Forms.Label();
            this.txt_ToIpFour = new System.Windows.Forms.TextBox();
            this.pan_IPFrom = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.txt_IPOne = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.txt_IPTwo = new System.Windows.Forms.TextBox();
            this.txt_IPFour = new System.Windows.Forms.TextBox();
            this.txt_IPThree = new System.Windows.Forms.TextBox();
            this.wp2_OptB_ExistingSite = new Gui.Wizard.WizardPage();
            this.lst_ProtectedSites = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.lbl_SelectedProtectedSite = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.header3 = new Gui.Wizard.Header();
            this.wp2_OptA_NewSite = new Gui.Wizard.WizardPage();
            this.lst_UnprotectedSites = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.lbl_SelectedUnprotectedSite = new System.Windows.Forms.Label();
            this.lbl_FixedText = new System.Windows.Forms.Label();
            this.header2 = new Gui.Wizard.Header();
            this.wp1_WebSiteSelect = new Gui.Wizard.WizardPage();
            this.rb_RemoveProtection = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.header1 = new Gui.Wizard.Header();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.wp0_Main = new Gui.Wizard.WizardPage();
            this.infoPage1 = new Gui.Wizard.InfoPage();
            this.wp6_Summary = new Gui.Wizard.WizardPage();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.lbl_SummaryDisplaySite = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.header7 = new Gui.Wizard.Header();
            this.wp5_AuthorizedGroups = new Gui.Wizard.WizardPage();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.btn_RemoveGroup = new System.Windows.Forms.Button();
            this.lst_AllowedGroups = new System.Windows.Forms.ListBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.cb_AvailableGroups = new System.Windows.Forms.ComboBox();
            this.btn_AddGroup = new System.Windows.Forms.Button();
            this.header6 = new Gui.Wizard.Header();
            this.label4 = new System.Windows.Forms.Label();
            this.txt_SecondarySiteID = new System.Windows.Forms.TextBox();
            this.wizard1.SuspendLayout();
            this.wp3_ProtectionSettings.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.wp4_IPOverride.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pan_IPRangeTo.SuspendLayout();
            this.pan_IPFrom.SuspendLayout();
            this.wp2_OptB_ExistingSite.SuspendLayout();
            this.wp2_OptA_NewSite.SuspendLayout();
            this.wp1_WebSiteSelect.SuspendLayout();
            this.wp0_Main.SuspendLayout();
            this.wp6_Summary.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.wp5_AuthorizedGroups.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            this.wizard1.Controls.Add(this.wp3_ProtectionSettings);
            this.wizard1.Controls.Add(this.wp2_OptB_ExistingSite);
            this.wizard1.Controls.Add(this.wp2_OptA_NewSite);
            this.wizard1.Controls.Add(this.wp1_WebSiteSelect);
            this.wizard1.Controls.Add(this.wp0_Main);
            this.wizard1.Controls.Add(this.wp6_Summary);
            this.wizard1.Controls.Add(this.wp5_AuthorizedGroups);
            this.wizard1.Controls.Add(this.wp4_IPOverride);
            this.wizard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.wizard1.Location = new System.Drawing.Point(0, 0);
            this.wizard1.Name = "wizard1";
            this.wizard1.Pages.AddRange(new Gui.Wizard.WizardPage[] {
                                                                        this.wp0_Main,
                                                                        this.wp1_WebSiteSelect,
                                                                        this.wp2_OptA_NewSite,
                                                                        this.wp2_OptB_ExistingSite,
                                                                        this.wp3_ProtectionSettings,
                                                                        this.wp4_IPOverride,
                                                                        this.wp5_AuthorizedGroups,
                                                                        this.wp6_Summary});
            this.wizard1.Size = new System.Drawing.Size(494, 374);
            this.wizard1.TabIndex = 10;
            this.wizard1.Load += new System.EventHandler(this.wizard1_Load);
            this.wizard1.CloseFromCancel += new System.ComponentModel.CancelEventHandler(this.wizard1_CloseFromCancel);
            // 
            // wp3_ProtectionSettings
            // 
            this.wp3_ProtectionSettings.Controls.Add(this.groupBox4);
            this.wp3_ProtectionSettings.Controls.Add(this.groupBox3);
            this.wp3_ProtectionSettings.Controls.Add(this.header4);
            this.wp3_ProtectionSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp3_ProtectionSettings.IsFinishPage = false;
            this.wp3_ProtectionSettings.Location = new System.Drawing.Point(0, 0);
            this.wp3_ProtectionSettings.Name = "wp3_ProtectionSettings";
            this.wp3_ProtectionSettings.Size = new System.Drawing.Size(494, 326);
            this.wp3_ProtectionSettings.TabIndex = 5;
            this.wp3_ProtectionSettings.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp3_ProtectionSettings_CloseFromNext);
            this.wp3_ProtectionSettings.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp3_ProtectionSettings_CloseFromBack);
            this.wp3_ProtectionSettings.ShowFromBack += new System.EventHandler(this.wp3_ProtectionSettings_ShowFromBack);
            this.wp3_ProtectionSettings.ShowFromNext += new System.EventHandler(this.wp3_ProtectionSettings_ShowFromNext);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(304, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "AnvilSAS Site ID:";
            // 
            // txt_SiteID
            // 
            this.txt_SiteID.Location = new System.Drawing.Point(392, 48);
            this.txt_SiteID.Name = "txt_SiteID";
            this.txt_SiteID.Size = new System.Drawing.Size(64, 21);
            this.txt_SiteID.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.txt_SecondarySiteID);
            this.groupBox4.Controls.Add(this.label4);
            this.groupBox4.Controls.Add(this.txt_SecondaryServiceURL);
            this.groupBox4.Location = new System.Drawing.Point(16, 204);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(462, 80);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Secondary AuthAnvil Service URL";
            // 
            // txt_SecondaryServiceURL
            // 
            this.txt_SecondaryServiceURL.Location = new System.Drawing.Point(6, 22);
            this.txt_SecondaryServiceURL.Name = "txt_SecondaryServiceURL";
            this.txt_SecondaryServiceURL.Size = new System.Drawing.Size(450, 21);
            this.txt_SecondaryServiceURL.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.txt_AAServiceUrl);
            this.groupBox3.Controls.Add(this.txt_SiteID);
            this.groupBox3.Location = new System.Drawing.Point(16, 116);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(462, 80);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "AuthAnvil Service URL";
            // 
            // txt_AAServiceUrl
            // 
            this.txt_AAServiceUrl.Location = new System.Drawing.Point(6, 22);
            this.txt_AAServiceUrl.Name = "txt_AAServiceUrl";
            this.txt_AAServiceUrl.Size = new System.Drawing.Size(450, 21);
            this.txt_AAServiceUrl.TabIndex = 0;
            // 
            // header4
            // 
            this.header4.BackColor = System.Drawing.SystemColors.Control;
            this.header4.CausesValidation = false;
            this.header4.Description = "Protect a new directory or ";
            this.header4.Image = ((System.Drawing.Image)(resources.GetObject("header4.Image")));
            this.header4.Location = new System.Drawing.Point(0, 0);
            this.header4.Name = "header4";
            this.header4.Size = new System.Drawing.Size(496, 73);
            this.header4.TabIndex = 2;
            this.header4.Title = "Select web site to protect";
            // 
            // wp4_IPOverride
            // 
            this.wp4_IPOverride.Controls.Add(this.groupBox1);
            this.wp4_IPOverride.Controls.Add(this.header5);
            this.wp4_IPOverride.Controls.Add(this.groupBox2);
            this.wp4_IPOverride.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp4_IPOverride.IsFinishPage = false;
            this.wp4_IPOverride.Location = new System.Drawing.Point(0, 0);
            this.wp4_IPOverride.Name = "wp4_IPOverride";
            this.wp4_IPOverride.Size = new System.Drawing.Size(494, 326);
            this.wp4_IPOverride.TabIndex = 7;
            this.wp4_IPOverride.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp4_IPOverride_CloseFromNext);
            this.wp4_IPOverride.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp4_IPOverride_CloseFromBack);
            this.wp4_IPOverride.ShowFromBack += new System.EventHandler(this.wp4_IPOverride_ShowFromBack);
            this.wp4_IPOverride.ShowFromNext += new System.EventHandler(this.wp4_IPOverride_ShowFromNext);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lst_AllowedIPs);
            this.groupBox1.Controls.Add(this.btn_RemoveIp);
            this.groupBox1.Location = new System.Drawing.Point(114, 164);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(266, 156);
            this.groupBox1.TabIndex = 30;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "White Listed IP Addresses";
            // 
            // lst_AllowedIPs
            // 
            this.lst_AllowedIPs.FormattingEnabled = true;
            this.lst_AllowedIPs.Location = new System.Drawing.Point(6, 16);
            this.lst_AllowedIPs.Name = "lst_AllowedIPs";
            this.lst_AllowedIPs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lst_AllowedIPs.Size = new System.Drawing.Size(148, 134);
            this.lst_AllowedIPs.TabIndex = 6;
            this.lst_AllowedIPs.SelectedIndexChanged += new System.EventHandler(this.lst_AllowedIPs_SelectedIndexChanged);
            // 
            // btn_RemoveIp
            // 
            this.btn_RemoveIp.Location = new System.Drawing.Point(188, 20);
            this.btn_RemoveIp.Name = "btn_RemoveIp";
            this.btn_RemoveIp.Size = new System.Drawing.Size(75, 23);
            this.btn_RemoveIp.TabIndex = 7;
            this.btn_RemoveIp.Text = "Remove";
            this.btn_RemoveIp.UseVisualStyleBackColor = true;
            this.btn_RemoveIp.Click += new System.EventHandler(this.btn_RemoveIp_Click);
            // 
            // header5
            // 
            this.header5.BackColor = System.Drawing.SystemColors.Control;
            this.header5.CausesValidation = false;
            this.header5.Description = "Protect a new directory or ";
            this.header5.Image = ((System.Drawing.Image)(resources.GetObject("header5.Image")));
            this.header5.Location = new System.Drawing.Point(0, 0);
            this.header5.Name = "header5";
            this.header5.Size = new System.Drawing.Size(494, 73);
            this.header5.TabIndex = 20;
            this.header5.Title = "Select web site to protect";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btn_AddIP);
            this.groupBox2.Controls.Add(this.chk_UseIPRange);
            this.groupBox2.Controls.Add(this.pan_IPRangeTo);
            this.groupBox2.Controls.Add(this.pan_IPFrom);
            this.groupBox2.Location = new System.Drawing.Point(114, 75);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(266, 86);
            this.groupBox2.TabIndex = 31;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Enter IP address To White List";
            // 
            // btn_AddIP
            // 
            this.btn_AddIP.Enabled = false;
            this.btn_AddIP.Location = new System.Drawing.Point(186, 22);
            this.btn_AddIP.Name = "btn_AddIP";
            this.btn_AddIP.Size = new System.Drawing.Size(75, 23);
            this.btn_AddIP.TabIndex = 5;
            this.btn_AddIP.Text = "Add";
            this.btn_AddIP.UseVisualStyleBackColor = true;
            this.btn_AddIP.Click += new System.EventHandler(this.btn_AddIP_Click);
            // 
            // chk_UseIPRange
            // 
            this.chk_UseIPRange.AutoSize = true;
            this.chk_UseIPRange.Enabled = false;
            this.chk_UseIPRange.Location = new System.Drawing.Point(168, 52);
            this.chk_UseIPRange.Name = "chk_UseIPRange";
            this.chk_UseIPRange.Size = new System.Drawing.Size(93, 17);
            this.chk_UseIPRange.TabIndex = 6;
            this.chk_UseIPRange.Text = "Create Range";
            this.chk_UseIPRange.UseVisualStyleBackColor = true;
            this.chk_UseIPRange.CheckedChanged += new System.EventHandler(this.chk_UseIPRange_CheckedChanged);
            // 
            // pan_IPRangeTo
            // 
            this.pan_IPRangeTo.BackColor = System.Drawing.Color.Transparent;
            this.pan_IPRangeTo.Controls.Add(this.lbl_ToIpThree);
            this.pan_IPRangeTo.Controls.Add(this.label20);
            this.pan_IPRangeTo.Controls.Add(this.lbl_ToIpTwo);
            this.pan_IPRangeTo.Controls.Add(this.label23);
            this.pan_IPRangeTo.Controls.Add(this.label24);
            this.pan_IPRangeTo.Controls.Add(this.lbl_ToIpOne);
            this.pan_IPRangeTo.Controls.Add(this.txt_ToIpFour);
            this.pan_IPRangeTo.Location = new System.Drawing.Point(6, 48);
            this.pan_IPRangeTo.Name = "pan_IPRangeTo";
            this.pan_IPRangeTo.Size = new System.Drawing.Size(144, 23);
            this.pan_IPRangeTo.TabIndex = 26;
            this.pan_IPRangeTo.Visible = false;
            this.pan_IPRangeTo.Paint += new System.Windows.Forms.PaintEventHandler(this.pan_IPRangeTo_Paint);
            // 
            // lbl_ToIpThree
            // 
            this.lbl_ToIpThree.Enabled = false;
            this.lbl_ToIpThree.Location = new System.Drawing.Point(76, 4);
            this.lbl_ToIpThree.Name = "lbl_ToIpThree";
            this.lbl_ToIpThree.Size = new System.Drawing.Size(25, 18);
            this.lbl_ToIpThree.TabIndex = 32;
            // 
            // label20
            // 
            this.label20.BackColor = System.Drawing.Color.Transparent;
            this.label20.Enabled = false;
            this.label20.Location = new System.Drawing.Point(35, 4);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(8, 13);
            this.label20.TabIndex = 23;
            this.label20.Text = ".";
            // 
            // lbl_ToIpTwo
            // 
            this.lbl_ToIpTwo.Enabled = false;
            this.lbl_ToIpTwo.Location = new System.Drawing.Point(43, 4);
            this.lbl_ToIpTwo.Name = "lbl_ToIpTwo";
            this.lbl_ToIpTwo.Size = new System.Drawing.Size(25, 18);
            this.lbl_ToIpTwo.TabIndex = 31;
            // 
            // label23
            // 
            this.label23.BackColor = System.Drawing.Color.Transparent;
            this.label23.Enabled = false;
            this.label23.Location = new System.Drawing.Point(101, 4);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(8, 13);
            this.label23.TabIndex = 28;
            this.label23.Text = ".";
            // 
            // label24
            // 
            this.label24.BackColor = System.Drawing.Color.Transparent;
            this.label24.Enabled = false;
            this.label24.Location = new System.Drawing.Point(68, 4);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(8, 13);
            this.label24.TabIndex = 27;
            this.label24.Text = ".";
            // 
            // lbl_ToIpOne
            // 
            this.lbl_ToIpOne.Enabled = false;
            this.lbl_ToIpOne.Location = new System.Drawing.Point(10, 4);
            this.lbl_ToIpOne.Name = "lbl_ToIpOne";
            this.lbl_ToIpOne.Size = new System.Drawing.Size(25, 18);
            this.lbl_ToIpOne.TabIndex = 30;
            // 
            // txt_ToIpFour
            // 
            this.txt_ToIpFour.Location = new System.Drawing.Point(109, 0);
            this.txt_ToIpFour.MaxLength = 3;
            this.txt_ToIpFour.Name = "txt_ToIpFour";
            this.txt_ToIpFour.Size = new System.Drawing.Size(25, 21);
            this.txt_ToIpFour.TabIndex = 5;
            this.txt_ToIpFour.TextChanged += new System.EventHandler(this.txt_ToIpFour_TextChanged);
            // 
            // pan_IPFrom
            // 
            this.pan_IPFrom.BackColor = System.Drawing.Color.Transparent;
            this.pan_IPFrom.Controls.Add(this.label2);
            this.pan_IPFrom.Controls.Add(this.label18);
            this.pan_IPFrom.Controls.Add(this.txt_IPOne);
            this.pan_IPFrom.Controls.Add(this.label17);
            this.pan_IPFrom.Controls.Add(this.txt_IPTwo);
            this.pan_IPFrom.Controls.Add(this.txt_IPFour);
            this.pan_IPFrom.Controls.Add(this.txt_IPThree);
            this.pan_IPFrom.Location = new System.Drawing.Point(6, 22);
            this.pan_IPFrom.Name = "pan_IPFrom";
            this.pan_IPFrom.Size = new System.Drawing.Size(144, 23);
            this.pan_IPFrom.TabIndex = 25;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(35, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(8, 13);
            this.label2.TabIndex = 23;
            this.label2.Text = ".";
            // 
            // label18
            // 
            this.label18.BackColor = System.Drawing.Color.Transparent;
            this.label18.Location = new System.Drawing.Point(101, 12);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(8, 13);
            this.label18.TabIndex = 28;
            this.label18.Text = ".";
            // 
            // txt_IPOne
            // 
            this.txt_IPOne.Location = new System.Drawing.Point(10, 4);
            this.txt_IPOne.MaxLength = 3;
            this.txt_IPOne.Name = "txt_IPOne";
            this.txt_IPOne.Size = new System.Drawing.Size(25, 21);
            this.txt_IPOne.TabIndex = 0;
            this.txt_IPOne.TextChanged += new System.EventHandler(this.txt_IPOne_TextChanged);
            // 
            // label17
            // 
            this.label17.BackColor = System.Drawing.Color.Transparent;
            this.label17.Location = new System.Drawing.Point(68, 12);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(8, 13);
            this.label17.TabIndex = 27;
            this.label17.Text = ".";
            // 
            // txt_IPTwo
            // 
            this.txt_IPTwo.Location = new System.Drawing.Point(43, 4);
            this.txt_IPTwo.MaxLength = 3;
            this.txt_IPTwo.Name = "txt_IPTwo";
            this.txt_IPTwo.Size = new System.Drawing.Size(25, 21);
            this.txt_IPTwo.TabIndex = 2;
            this.txt_IPTwo.TextChanged += new System.EventHandler(this.txt_IPTwo_TextChanged);
            // 
            // txt_IPFour
            // 
            this.txt_IPFour.Location = new System.Drawing.Point(109, 4);
            this.txt_IPFour.MaxLength = 3;
            this.txt_IPFour.Name = "txt_IPFour";
            this.txt_IPFour.Size = new System.Drawing.Size(25, 21);
            this.txt_IPFour.TabIndex = 4;
            this.txt_IPFour.TextChanged += new System.EventHandler(this.txt_IPFour_TextChanged);
            // 
            // txt_IPThree
            // 
            this.txt_IPThree.Location = new System.Drawing.Point(76, 4);
            this.txt_IPThree.MaxLength = 3;
            this.txt_IPThree.Name = "txt_IPThree";
            this.txt_IPThree.Size = new System.Drawing.Size(25, 21);
            this.txt_IPThree.TabIndex = 3;
            this.txt_IPThree.TextChanged += new System.EventHandler(this.txt_IPThree_TextChanged);
            // 
            // wp2_OptB_ExistingSite
            // 
            this.wp2_OptB_ExistingSite.Controls.Add(this.lst_ProtectedSites);
            this.wp2_OptB_ExistingSite.Controls.Add(this.lbl_SelectedProtectedSite);
            this.wp2_OptB_ExistingSite.Controls.Add(this.label10);
            this.wp2_OptB_ExistingSite.Controls.Add(this.header3);
            this.wp2_OptB_ExistingSite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp2_OptB_ExistingSite.IsFinishPage = false;
            this.wp2_OptB_ExistingSite.Location = new System.Drawing.Point(0, 0);
            this.wp2_OptB_ExistingSite.Name = "wp2_OptB_ExistingSite";
            this.wp2_OptB_ExistingSite.Size = new System.Drawing.Size(494, 326);
            this.wp2_OptB_ExistingSite.TabIndex = 4;
            this.wp2_OptB_ExistingSite.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp2_OptB_ExistingSite_CloseFromNext);
            this.wp2_OptB_ExistingSite.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp2_OptB_ExistingSite_CloseFromBack);
            this.wp2_OptB_ExistingSite.ShowFromBack += new System.EventHandler(this.wp2_OptB_ExistingSite_ShowFromBack);
            this.wp2_OptB_ExistingSite.ShowFromNext += new System.EventHandler(this.wp2_OptB_ExistingSite_ShowFromNext);
            // 
            // lst_ProtectedSites
            // 
            this.lst_ProtectedSites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                 this.columnHeader1,
                                                                                                 this.columnHeader2});
            this.lst_ProtectedSites.FullRowSelect = true;
            this.lst_ProtectedSites.Location = new System.Drawing.Point(2, 70);
            this.lst_ProtectedSites.MultiSelect = false;
            this.lst_ProtectedSites.Name = "lst_ProtectedSites";
            this.lst_ProtectedSites.Scrollable = false;
            this.lst_ProtectedSites.Size = new System.Drawing.Size(488, 208);
            this.lst_ProtectedSites.TabIndex = 15;
            this.lst_ProtectedSites.UseCompatibleStateImageBehavior = false;
            this.lst_ProtectedSites.View = System.Windows.Forms.View.Details;
            this.lst_ProtectedSites.SelectedIndexChanged += new System.EventHandler(this.lst_ProtectedSites_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Web Directory Type";
            this.columnHeader1.Width = 156;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Web Directory Path";
            this.columnHeader2.Width = 500;
            // 
            // lbl_SelectedProtectedSite
            // 
            this.lbl_SelectedProtectedSite.AutoSize = true;
            this.lbl_SelectedProtectedSite.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_SelectedProtectedSite.Location = new System.Drawing.Point(20, 304);
            this.lbl_SelectedProtectedSite.Name = "lbl_SelectedProtectedSite";
            this.lbl_SelectedProtectedSite.Size = new System.Drawing.Size(139, 13);
            this.lbl_SelectedProtectedSite.TabIndex = 14;
            this.lbl_SelectedProtectedSite.Text = "Selected site goes here";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label10.Location = new System.Drawing.Point(4, 286);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(127, 13);
            this.label10.TabIndex = 11;
            this.label10.Text = "Currently Protected Path";
            // 
            // header3
            // 
            this.header3.BackColor = System.Drawing.SystemColors.Control;
            this.header3.CausesValidation = false;
            this.header3.Description = "Protect a new directory or ";
            this.header3.Image = ((System.Drawing.Image)(resources.GetObject("header3.Image")));
            this.header3.Location = new System.Drawing.Point(0, 0);
            this.header3.Name = "header3";
            this.header3.Size = new System.Drawing.Size(494, 70);
            this.header3.TabIndex = 2;
            this.header3.Title = "Select web site to protect";
            // 
            // wp2_OptA_NewSite
            // 
            this.wp2_OptA_NewSite.Controls.Add(this.lst_UnprotectedSites);
            this.wp2_OptA_NewSite.Controls.Add(this.lbl_SelectedUnprotectedSite);
            this.wp2_OptA_NewSite.Controls.Add(this.lbl_FixedText);
            this.wp2_OptA_NewSite.Controls.Add(this.header2);
            this.wp2_OptA_NewSite.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp2_OptA_NewSite.IsFinishPage = false;
            this.wp2_OptA_NewSite.Location = new System.Drawing.Point(0, 0);
            this.wp2_OptA_NewSite.Name = "wp2_OptA_NewSite";
            this.wp2_OptA_NewSite.Size = new System.Drawing.Size(494, 326);
            this.wp2_OptA_NewSite.TabIndex = 3;
            this.wp2_OptA_NewSite.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp2_OptA_NewSite_CloseFromNext);
            this.wp2_OptA_NewSite.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp2_OptA_NewSite_CloseFromBack);
            this.wp2_OptA_NewSite.ShowFromBack += new System.EventHandler(this.wp2_OptA_NewSite_ShowFromBack);
            this.wp2_OptA_NewSite.ShowFromNext += new System.EventHandler(this.wp2_OptA_NewSite_ShowFromNext);
            // 
            // lst_UnprotectedSites
            // 
            this.lst_UnprotectedSites.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                   this.columnHeader3,
                                                                                                   this.columnHeader4});
            this.lst_UnprotectedSites.FullRowSelect = true;
            this.lst_UnprotectedSites.Location = new System.Drawing.Point(6, 78);
            this.lst_UnprotectedSites.Name = "lst_UnprotectedSites";
            this.lst_UnprotectedSites.Size = new System.Drawing.Size(482, 188);
            this.lst_UnprotectedSites.TabIndex = 9;
            this.lst_UnprotectedSites.UseCompatibleStateImageBehavior = false;
            this.lst_UnprotectedSites.View = System.Windows.Forms.View.Details;
            this.lst_UnprotectedSites.SelectedIndexChanged += new System.EventHandler(this.lst_UnprotectedSites_SelectedIndexChanged);
            // 
            // columnHeader3
            // 
            this.columnHeader3.Tag = "";
            this.columnHeader3.Text = "Web Site Type";
            this.columnHeader3.Width = 123;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Full Path";
            this.columnHeader4.Width = 353;
            // 
            // lbl_SelectedUnprotectedSite
            // 
            this.lbl_SelectedUnprotectedSite.AutoSize = true;
            this.lbl_SelectedUnprotectedSite.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_SelectedUnprotectedSite.Location = new System.Drawing.Point(29, 292);
            this.lbl_SelectedUnprotectedSite.Name = "lbl_SelectedUnprotectedSite";
            this.lbl_SelectedUnprotectedSite.Size = new System.Drawing.Size(139, 13);
            this.lbl_SelectedUnprotectedSite.TabIndex = 8;
            this.lbl_SelectedUnprotectedSite.Text = "Selected site goes here";
            // 
            // lbl_FixedText
            // 
            this.lbl_FixedText.AutoSize = true;
            this.lbl_FixedText.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lbl_FixedText.Location = new System.Drawing.Point(12, 273);
            this.lbl_FixedText.Name = "lbl_FixedText";
            this.lbl_FixedText.Size = new System.Drawing.Size(129, 13);
            this.lbl_FixedText.TabIndex = 5;
            this.lbl_FixedText.Text = "Selected Protection Path:";
            // 
            // header2
            // 
            this.header2.BackColor = System.Drawing.SystemColors.Control;
            this.header2.CausesValidation = false;
            this.header2.Description = "Protect a new directory or ";
            this.header2.Image = ((System.Drawing.Image)(resources.GetObject("header2.Image")));
            this.header2.Location = new System.Drawing.Point(0, -2);
            this.header2.Name = "header2";
            this.header2.Size = new System.Drawing.Size(496, 75);
            this.header2.TabIndex = 0;
            this.header2.Title = "Select web site to protect";
            // 
            // wp1_WebSiteSelect
            // 
            this.wp1_WebSiteSelect.Controls.Add(this.rb_RemoveProtection);
            this.wp1_WebSiteSelect.Controls.Add(this.radioButton2);
            this.wp1_WebSiteSelect.Controls.Add(this.header1);
            this.wp1_WebSiteSelect.Controls.Add(this.radioButton1);
            this.wp1_WebSiteSelect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp1_WebSiteSelect.IsFinishPage = false;
            this.wp1_WebSiteSelect.Location = new System.Drawing.Point(0, 0);
            this.wp1_WebSiteSelect.Name = "wp1_WebSiteSelect";
            this.wp1_WebSiteSelect.Size = new System.Drawing.Size(494, 326);
            this.wp1_WebSiteSelect.TabIndex = 0;
            this.wp1_WebSiteSelect.Paint += new System.Windows.Forms.PaintEventHandler(this.wizardPage2_Paint);
            this.wp1_WebSiteSelect.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp1_WebSiteSelect_CloseFromNext);
            this.wp1_WebSiteSelect.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp1_WebSiteSelect_CloseFromBack);
            this.wp1_WebSiteSelect.ShowFromBack += new System.EventHandler(this.wp1_WebSiteSelect_ShowFromBack);
            this.wp1_WebSiteSelect.ShowFromNext += new System.EventHandler(this.wp1_WebSiteSelect_ShowFromNext);
            // 
            // rb_RemoveProtection
            // 
            this.rb_RemoveProtection.AutoSize = true;
            this.rb_RemoveProtection.Location = new System.Drawing.Point(102, 198);
            this.rb_RemoveProtection.Name = "rb_RemoveProtection";
            this.rb_RemoveProtection.Size = new System.Drawing.Size(219, 17);
            this.rb_RemoveProtection.TabIndex = 3;
            this.rb_RemoveProtection.Text = "Remove protection from a web directory";
            this.rb_RemoveProtection.UseVisualStyleBackColor = true;
            this.rb_RemoveProtection.CheckedChanged += new System.EventHandler(this.rb_RemoveProtection_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(102, 178);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(230, 17);
            this.radioButton2.TabIndex = 2;
            this.radioButton2.Text = "Edit existing protection for a web directory";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // header1
            // 
            this.header1.BackColor = System.Drawing.SystemColors.Control;
            this.header1.CausesValidation = false;
            this.header1.Description = "Protect a new directory or ";
            this.header1.Image = ((System.Drawing.Image)(resources.GetObject("header1.Image")));
            this.header1.Location = new System.Drawing.Point(0, -2);
            this.header1.Name = "header1";
            this.header1.Size = new System.Drawing.Size(496, 75);
            this.header1.TabIndex = 0;
            this.header1.TabStop = false;
            this.header1.Title = "Select web site to protect";
            this.header1.Load += new System.EventHandler(this.header1_Load);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Location = new System.Drawing.Point(102, 158);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(204, 17);
            this.radioButton1.TabIndex = 1;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Enable protection for a web directory";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // wp0_Main
            // 
            this.wp0_Main.Controls.Add(this.infoPage1);
            this.wp0_Main.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp0_Main.IsFinishPage = false;
            this.wp0_Main.Location = new System.Drawing.Point(0, 0);
            this.wp0_Main.Name = "wp0_Main";
            this.wp0_Main.Size = new System.Drawing.Size(494, 326);
            this.wp0_Main.TabIndex = 1;
            this.wp0_Main.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp0_Main_CloseFromNext);
            this.wp0_Main.ShowFromBack += new System.EventHandler(this.wp0_Main_ShowFromBack);
            // 
            // infoPage1
            // 
            this.infoPage1.BackColor = System.Drawing.Color.White;
            this.infoPage1.Image = ((System.Drawing.Image)(resources.GetObject("infoPage1.Image")));
            this.infoPage1.Location = new System.Drawing.Point(-2, 2);
            this.infoPage1.Name = "infoPage1";
            this.infoPage1.PageText = "This wizard enables you to...";
            this.infoPage1.PageTitle = "Welcome to the / Completing the <Title> Wizard";
            this.infoPage1.Size = new System.Drawing.Size(498, 314);
            this.infoPage1.TabIndex = 0;
            this.infoPage1.Load += new System.EventHandler(this.infoPage1_Load);
            this.infoPage1.Paint += new System.Windows.Forms.PaintEventHandler(this.infoPage1_Paint);
            // 
            // wp6_Summary
            // 
            this.wp6_Summary.Controls.Add(this.groupBox8);
            this.wp6_Summary.Controls.Add(this.groupBox5);
            this.wp6_Summary.Controls.Add(this.label3);
            this.wp6_Summary.Controls.Add(this.header7);
            this.wp6_Summary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp6_Summary.IsFinishPage = false;
            this.wp6_Summary.Location = new System.Drawing.Point(0, 0);
            this.wp6_Summary.Name = "wp6_Summary";
            this.wp6_Summary.Size = new System.Drawing.Size(494, 326);
            this.wp6_Summary.TabIndex = 9;
            this.wp6_Summary.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp6_Summary_CloseFromNext);
            this.wp6_Summary.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp6_Summary_CloseFromBack);
            this.wp6_Summary.ShowFromBack += new System.EventHandler(this.wp6_Summary_ShowFromBack);
            this.wp6_Summary.ShowFromNext += new System.EventHandler(this.wp6_Summary_ShowFromNext);
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.label5);
            this.groupBox8.Location = new System.Drawing.Point(6, 146);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(484, 48);
            this.groupBox8.TabIndex = 8;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Action";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(4, 24);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(35, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "label5";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.lbl_SummaryDisplaySite);
            this.groupBox5.Location = new System.Drawing.Point(6, 86);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(484, 52);
            this.groupBox5.TabIndex = 7;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Affected Web Directory";
            // 
            // lbl_SummaryDisplaySite
            // 
            this.lbl_SummaryDisplaySite.AutoSize = true;
            this.lbl_SummaryDisplaySite.Location = new System.Drawing.Point(6, 26);
            this.lbl_SummaryDisplaySite.Name = "lbl_SummaryDisplaySite";
            this.lbl_SummaryDisplaySite.Size = new System.Drawing.Size(69, 13);
            this.lbl_SummaryDisplaySite.TabIndex = 3;
            this.lbl_SummaryDisplaySite.Text = "Selected Site";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label3.Location = new System.Drawing.Point(6, 202);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(344, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Click \'Finish\' to apply settings to the selected web directory ";
            // 
            // header7
            // 
            this.header7.BackColor = System.Drawing.SystemColors.Control;
            this.header7.CausesValidation = false;
            this.header7.Description = "Protect a new directory or ";
            this.header7.Image = ((System.Drawing.Image)(resources.GetObject("header7.Image")));
            this.header7.Location = new System.Drawing.Point(0, 0);
            this.header7.Name = "header7";
            this.header7.Size = new System.Drawing.Size(496, 73);
            this.header7.TabIndex = 2;
            this.header7.Title = "Select web site to protect";
            // 
            // wp5_AuthorizedGroups
            // 
            this.wp5_AuthorizedGroups.Controls.Add(this.groupBox7);
            this.wp5_AuthorizedGroups.Controls.Add(this.groupBox6);
            this.wp5_AuthorizedGroups.Controls.Add(this.header6);
            this.wp5_AuthorizedGroups.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wp5_AuthorizedGroups.IsFinishPage = false;
            this.wp5_AuthorizedGroups.Location = new System.Drawing.Point(0, 0);
            this.wp5_AuthorizedGroups.Name = "wp5_AuthorizedGroups";
            this.wp5_AuthorizedGroups.Size = new System.Drawing.Size(494, 326);
            this.wp5_AuthorizedGroups.TabIndex = 8;
            this.wp5_AuthorizedGroups.CloseFromNext += new Gui.Wizard.PageEventHandler(this.wp5_AuthorizedGroups_CloseFromNext);
            this.wp5_AuthorizedGroups.CloseFromBack += new Gui.Wizard.PageEventHandler(this.wp5_AuthorizedGroups_CloseFromBack);
            this.wp5_AuthorizedGroups.ShowFromBack += new System.EventHandler(this.wp5_AuthorizedGroups_ShowFromBack);
            this.wp5_AuthorizedGroups.ShowFromNext += new System.EventHandler(this.wp5_AuthorizedGroups_ShowFromNext);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.btn_RemoveGroup);
            this.groupBox7.Controls.Add(this.lst_AllowedGroups);
            this.groupBox7.Location = new System.Drawing.Point(4, 148);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(478, 160);
            this.groupBox7.TabIndex = 14;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Authorized Groups";
            // 
            // btn_RemoveGroup
            // 
            this.btn_RemoveGroup.Enabled = false;
            this.btn_RemoveGroup.Location = new System.Drawing.Point(368, 18);
            this.btn_RemoveGroup.Name = "btn_RemoveGroup";
            this.btn_RemoveGroup.Size = new System.Drawing.Size(104, 23);
            this.btn_RemoveGroup.TabIndex = 4;
            this.btn_RemoveGroup.Text = "Remove Group";
            this.btn_RemoveGroup.UseVisualStyleBackColor = true;
            this.btn_RemoveGroup.Click += new System.EventHandler(this.btn_RemoveGroup_Click);
            // 
            // lst_AllowedGroups
            // 
            this.lst_AllowedGroups.FormattingEnabled = true;
            this.lst_AllowedGroups.Location = new System.Drawing.Point(6, 18);
            this.lst_AllowedGroups.Name = "lst_AllowedGroups";
            this.lst_AllowedGroups.Size = new System.Drawing.Size(344, 134);
            this.lst_AllowedGroups.TabIndex = 3;
            this.lst_AllowedGroups.SelectedIndexChanged += new System.EventHandler(this.lst_AllowedGroups_SelectedIndexChanged);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.cb_AvailableGroups);
            this.groupBox6.Controls.Add(this.btn_AddGroup);
            this.groupBox6.Location = new System.Drawing.Point(6, 86);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(478, 50);
            this.groupBox6.TabIndex = 13;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Available Groups";
            // 
            // cb_AvailableGroups
            // 
            this.cb_AvailableGroups.Enabled = false;
            this.cb_AvailableGroups.FormattingEnabled = true;
            this.cb_AvailableGroups.Location = new System.Drawing.Point(4, 24);
            this.cb_AvailableGroups.Name = "cb_AvailableGroups";
            this.cb_AvailableGroups.Size = new System.Drawing.Size(344, 21);
            this.cb_AvailableGroups.Sorted = true;
            this.cb_AvailableGroups.TabIndex = 1;
            this.cb_AvailableGroups.SelectedIndexChanged += new System.EventHandler(this.cb_AvailableGroups_SelectedIndexChanged);
            // 
            // btn_AddGroup
            // 
            this.btn_AddGroup.Enabled = false;
            this.btn_AddGroup.Location = new System.Drawing.Point(368, 22);
            this.btn_AddGroup.Name = "btn_AddGroup";
            this.btn_AddGroup.Size = new System.Drawing.Size(104, 23);
            this.btn_AddGroup.TabIndex = 2;
            this.btn_AddGroup.Text = "Add Group";
            this.btn_AddGroup.UseVisualStyleBackColor = true;
            this.btn_AddGroup.Click += new System.EventHandler(this.btn_AddGroup_Click);
            // 
            // header6
            // 
            this.header6.BackColor = System.Drawing.SystemColors.Control;
            this.header6.CausesValidation = false;
            this.header6.Description = "Protect a new directory or ";
            this.header6.Image = ((System.Drawing.Image)(resources.GetObject("header6.Image")));
            this.header6.Location = new System.Drawing.Point(0, 0);
            this.header6.Name = "header6";
            this.header6.Size = new System.Drawing.Size(496, 70);
            this.header6.TabIndex = 2;
            this.header6.Title = "Select web site to protect";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(300, 52);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(88, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "AnvilSAS Site ID:";
            // 
            // txt_SecondarySiteID
            // 
            this.txt_SecondarySiteID.Location = new System.Drawing.Point(392, 48);
            this.txt_SecondarySiteID.Name = "txt_SecondarySiteID";
            this.txt_SecondarySiteID.Size = new System.Drawing.Size(64, 21);
            this.txt_SecondarySiteID.TabIndex = 3;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(494, 374);
            this.ControlBox = false;
            this.Controls.Add(this.wizard1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AuthAnvil Web Logon Agent - Configuration Wizard";
            this.TopMost = true;
            this.wizard1.ResumeLayout(false);
            this.wp3_ProtectionSettings.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.wp4_IPOverride.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pan_IPRangeTo.ResumeLayout(false);
            this.pan_IPRangeTo.PerformLayout();
            this.pan_IPFrom.ResumeLayout(false);
            this.pan_IPFrom.PerformLayout();
            this.wp2_OptB_ExistingSite.ResumeLayout(false);
            this.wp2_OptB_ExistingSite.PerformLayout();
            this.wp2_OptA_NewSite.ResumeLayout(false);
            this.wp2_OptA_NewSite.PerformLayout();
            this.wp1_WebSiteSelect.ResumeLayout(false);
            this.wp1_WebSiteSelect.PerformLayout();
            this.wp0_Main.ResumeLayout(false);
            this.wp6_Summary.ResumeLayout(false);
            this.wp6_Summary.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox8.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.wp5_AuthorizedGroups.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Input Navigation Event Handling

        #region Load Form Methods
        /// <summary>
        /// Replaces the designer's placeholder texts on the intro panel and the seven page headers.
        /// wizard1_Load calls it only after the admin check passes.
        /// </summary>
        private void MainPageInit()
        {
            infoPage1.PageText = "This tool will configure AuthAnvil's strong authenticaton support into your IIS web server, enabling you to protect web directories.";
            infoPage1.PageTitle = "AuthAnvil Web Logon Agent Configuration Wizard";
            header1.Title = "Protect Or Unprotect A Website ";
            header1.Description = "Choose to either protect or modify the protection level of a web directory configured for the AuthAnvil Web Logon Agent.";
            header2.Title = "Select The Web Directory";
            header2.Description = "Choose the web directory you would like to protect with the AuthAnvil Web Logon Agent.";
            header3.Title = "Edit Existing Protection On A Web Directory";
            header3.Description = "Choose the web directory you would like to reconfigure for the AuthAnvil Web Logon Agent.";
            header4.Title = "Protection Settings";
            header4.Description = "Please edit the configuration settings for the protected directory, or keep the current settings.";
            header5.Title = "IP Address Overrides";
            header5.Description="Add or remove IP addresses that will NOT require authentication.";
            header6.Title = "Authorized Groups";
            header6.Description="Select a group to which the AuthAnvil Web Logon Agent will alllow authorization for this protected directory.";
            header7.Title = "Summary";
            header7.Description="The following is a summary of selected action(s) that will occur when the finished button is clicked.";
        } 
        
        /// <summary>
        /// Returns 0 when the site list was read and 1 when it came back null. The registry list
        /// and the group combo are loaded only on success, so on 1 registryList stays unset before
        /// the wizard exits.
        /// </summary>
        private int PopulateLists()
        {
            int returnCode = 0;
            
            // Populate the lists at initialization. A null site list means the sites could not
            // be read, and the wizard then exits.
            ApplicationController.DetermineWebsiteProtectedState(out webSiteList);

            if(webSiteList != null)
            {
                RegistryOperations.ReadALLAAConfigRegistryKeys(out registryList);
                // The group combo is filled once here at start-up, not each time the groups page
                // opens.
                LoadDomainLocations();
            }
            else
            {
                returnCode = 1;
            }

            return returnCode;
        }
      
        /// <summary>
        /// Runs when the wizard control loads. A user without admin rights gets a message and the
        /// thread exits. An administrator gets the header texts and then the site, registry and
        /// group data, and the thread exits if the site list is null.
        /// </summary>
        private void wizard1_Load(object sender, System.EventArgs e)
        {
            if(AdminCheck())
            {
                MainPageInit();
                // 1 is the only failure code PopulateLists returns, and it means the site list is
                // null.
                Int32 returnCode = PopulateLists();
                if(returnCode == 1)
                {
                    // ExitThread ends the message loop that runs this form.
                    Application.ExitThread();
                }                
            }
            else
            {
                // The message is shown before the exit, so the user sees why the wizard closes.
                MessageBox.Show("This application requires Administrator privledges to run -  the application will now exit", "Insufficient Permissions", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Application.ExitThread();
            }

        }

        /// <summary>
        /// Returns true when the current Windows user is in the built-in Administrators role, and
        /// false otherwise.
        /// </summary>
        private bool AdminCheck()
        {
            bool hasAdmin = false;
            // The policy must be set before Thread.CurrentPrincipal is read. Otherwise the default
            // principal is not a WindowsPrincipal and the cast below throws.
            System.AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
            System.Security.Principal.WindowsPrincipal prin = (System.Security.Principal.WindowsPrincipal) System.Threading.Thread.CurrentPrincipal;

            // Under User Account Control a process that is not elevated reports false here, so the
            // wizard has to be started elevated. The built-in role is asked for, not the group's
            // name, which is localized.
            if (prin.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator)){
                hasAdmin = true;
            }
            else
            {
                hasAdmin = false;
            }
            
            return hasAdmin;
        }
        
        #endregion

        #region Intro Page

        /// <summary>
        /// Puts the cursor back to the default arrow each time the intro panel paints.
        /// </summary>
        private void infoPage1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Cursor.Current = System.Windows.Forms.Cursors.Default;  
        }

        private void wizardPage2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        #endregion

        #region Dialog and MISC Methods
        
        /// <summary>
        /// Runs when the wizard is cancelled. The Yes/No answer decides whether the close goes
        /// ahead.
        /// </summary>
        private void wizard1_CloseFromCancel(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult result = MessageBox.Show("Changes will NOT be Applied. Are you sure you want to Cancel?","Cancel Button Selected",MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation);
            if(result == DialogResult.No)
            {
                // Setting Cancel keeps the wizard open. Answering Yes lets it close with nothing
                // written.
                e.Cancel = true;
            }
        }

        private void header1_Load(object sender, System.EventArgs e)
        {
        
        }

        private void infoPage1_Load(object sender, System.EventArgs e)
        {
         
        }

       #endregion
        
        #region Main Page

        /// <summary>
        /// Next is switched on only through this helper and switched off only through
        /// DisableNextButton.
        /// </summary>
        private void EnableNextButton()
        {
            this.wizard1.NextEnabled = true;
        }

        private void DisableNextButton()
        {
           this.wizard1.NextEnabled = false;
        }

        private void ClearComboBoxes()
        {
          
        }

        /// <summary>
        /// Clears the address fields and the copied range-end octets, not the allowed list.
        /// </summary>
        private void ClearAllControls()
        {

            this.txt_IPFour.Text = "";
            this.txt_IPOne.Text = "";
            this.txt_IPTwo.Text = "";
            this.txt_IPThree.Text ="";
            this.lbl_ToIpOne.Text = "";
            this.lbl_ToIpTwo.Text = "";
            this.lbl_ToIpThree.Text = "";
            this.txt_ToIpFour.Text = "";
        }


      
        // Gets the int section of the vb list item as an int
        private int GetWebsiteIndex(object sender)
        {
            // The sender must be a ComboBox with a selected item. Otherwise the cast throws
            // InvalidCastException, or SelectedItem.ToString() throws on a null item.
            ComboBox cb = (ComboBox)sender;
            string vbDisplayName = cb.SelectedItem.ToString();
            //Gets the '#02' part of the Display name.
            string[] separator = {"#"};
            // With no '#' in the text, idNumber has one element and idNumber[1] throws
            // IndexOutOfRangeException.
            string[] idNumber = vbDisplayName.Split(separator, StringSplitOptions.None);
            // The text after the first '#' must be at least three characters long. The first is
            // skipped and the next two are parsed, so "Site # 07" gives 7.
            string thisIndex = idNumber[1].Substring(1,2);
            // Convert.ToInt32 throws FormatException when the two characters are not digits, for
            // example with "Site # ab".
            return Convert.ToInt32(thisIndex);
        }
      
        // Compares a new item to check it's not already in the item list.
        private bool CheckListItemExistsInList(ListBox listBox, string newListEntry)
        {
            // Returns true when any entry in the ListBox equals newListEntry ignoring case. An
            // empty list gives false.
            bool listEntryExist = false;
            for (int i =0;i<listBox.Items.Count;i++)
            {
                // Case-insensitive. The whole list is scanned even after a match.
                if(listBox.Items[i].ToString().ToUpper()== newListEntry.ToUpper())
                {
                    listEntryExist = true;
                }               
            }

            return listEntryExist;
        }
      
        /// <summary>
        /// Same scan as CheckListItemExistsInList, applied to a ListView's items through their
        /// ToString() text.
        /// </summary>
        private bool CheckListViewItemsExistInList(ListView listView, string newEntry)
        {
            bool listEntryExist = false;
            for (int i =0;i<listView.Items.Count;i++)
            {
                if(listView.Items[i].ToString().ToUpper()== newEntry.ToUpper())
                {
                    listEntryExist = true;
                }               
            }

            return listEntryExist;
        }

        /// <summary>
        /// Indexes webSiteList by position, unlike the lookups below, which search for a matching
        /// WebSiteIndex. An index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetWebsiteDisplayNameFromWebsiteIndex(int SiteIndex)
        {
            
            string displayName = webSiteList[SiteIndex].FriendlyDisplayName.ToString();
            return displayName;
        }

        /// <summary>
        /// The two site-list pages pass selectedWebsiteIndex here. The result becomes
        /// summaryContainer.RegKeypath and the settings page's registry match key.
        /// </summary>
        private string GetWebsiteRegistryKeyFromSelectedWebsiteID(int siteIndex)
        {
            // Lookup is by WebSiteIndex, not list position. Null is returned when no entry
            // matches.
            for (int i=0; i < webSiteList.Count; i ++ )
            {
                if(webSiteList[i].WebSiteIndex == siteIndex)
                {
                    return webSiteList[i].RegistryKeyPath;                    
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the SiteFullURL of the first entry with this WebSiteIndex, or null when none
        /// matches. The Finish handler later splits this value at '/' for child entries.
        /// </summary>
        private string GetWebsiteFullUrlFromSelectedWebsiteIndex(int siteIndex)
        {
            for (int i=0; i < webSiteList.Count; i ++ )
            {
                if(webSiteList[i].WebSiteIndex == siteIndex)
                {
                    return webSiteList[i].SiteFullURL;                    
                }
            }

            return null;
        }

        /// <summary>
        /// The Finish handler uses this flag to choose between a site-level and a directory-level
        /// handler mapping.
        /// </summary>
        private bool isSiteMainSite(int siteIndex)
        {
            // Lookup is by WebSiteIndex, and false is returned when no entry matches.
            for (int i=0; i < webSiteList.Count; i ++ )
            {
                if(webSiteList[i].WebSiteIndex == siteIndex)
                {
                    return webSiteList[i].IsMainSite;                    
                }
            }

            return false;

        }
        #endregion
        
        #region Welcome Screen
        /// <summary>
        /// Records wp1 as next and wp0 as previous in navControl. This handler does not set e.Page
        /// itself.
        /// </summary>
        private void wp0_Main_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            this.navControl.NextPage = this.wp1_WebSiteSelect;
            this.navControl.PreviousPage = this.wp0_Main;            
        }

        /// <summary>
        /// Returning to the welcome page only resets NextPage. PreviousPage is left as it was.
        /// </summary>
        private void wp0_Main_ShowFromBack(object sender, System.EventArgs e)
        {
            this.navControl.NextPage = this.wp1_WebSiteSelect;
        }

        #endregion

        #region Select Mode
        /// <summary>
        /// Returning to the mode page reapplies the navigation for the last mode and then clears
        /// the three buttons. The flags keep their values until a button is picked again.
        /// </summary>
        private void wp1_WebSiteSelect_ShowFromBack(object sender, System.EventArgs e)
        {
            this.SetNavigationPages();
            // Clearing the choice on return disables Next until a mode is picked again.
            this.radioButton1.Checked = false;
            this.radioButton2.Checked = false;
            this.rb_RemoveProtection.Checked = false;
            this.checkEnableNext();
            ClearComboBoxes();
        }

        /// <summary>
        /// Unlike ShowFromBack, this does not call SetNavigationPages. Picking a button raises
        /// CheckedChanged, which does that.
        /// </summary>
        private void wp1_WebSiteSelect_ShowFromNext(object sender, System.EventArgs e)
        {
            this.radioButton1.Checked = false;
            this.radioButton2.Checked = false;
            this.rb_RemoveProtection.Checked = false;
            this.checkEnableNext();
        }

        private void wp1_WebSiteSelect_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
        }

        /// <summary>
        /// Sends the wizard to the site list that SetNavigationPages stored, wp2_OptA for a new
        /// site and wp2_OptB otherwise.
        /// </summary>
        private void wp1_WebSiteSelect_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
        }

        /// <summary>
        /// Enables Next when at least one mode button is checked and disables it otherwise. The
        /// count is only compared with zero.
        /// </summary>
        private void checkEnableNext()
        {
            int checkedCount=0;

            if(radioButton1.Checked)
            {
                ++checkedCount;
            }
            if (radioButton2.Checked)
            {
                ++checkedCount;
            }
            if (rb_RemoveProtection.Checked)
            {
                ++checkedCount;
            }

            if (checkedCount > 0)
            {
                EnableNextButton();
            }
            else
            {
                DisableNextButton();
            }
        }
        
        /// <summary>
        /// CheckedChanged fires on the button being cleared as well as on the one being set. The
        /// last call sees the final state.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
        {
            this.GetSelectionSetNewSiteParameter();
            // The order matters: the flags are set first, the navigation is derived from them, and
            // then the Next state is set.
            this.SetNavigationPages();
            this.checkEnableNext();
        }

        private void radioButton2_CheckedChanged(object sender, System.EventArgs e)
        {
            this.GetSelectionSetNewSiteParameter();
            this.SetNavigationPages();
            this.checkEnableNext();
        }

        private void rb_RemoveProtection_CheckedChanged(object sender, System.EventArgs e)
        {
            this.GetSelectionSetNewSiteParameter();
            this.SetNavigationPages();
            this.checkEnableNext();
        }


        private void GetSelectionSetNewSiteParameter()
        {
            // When none of the three is checked, as after the page is reset, both flags keep their
            // previous values.
            if(this.radioButton1.Checked)
            {
                this.IsNewSite = true;
                this.removeProtection = false;
            }
            if(this.radioButton2.Checked)
            {
                this.IsNewSite = false;
                this.removeProtection = false;
            }
            if(this.rb_RemoveProtection.Checked)
            {
                this.IsNewSite = false;
                this.removeProtection = true;
            }
        }

        /// <summary>
        /// Remove mode also goes to wp2_OptB. That page tells removal from editing apart when it is
        /// shown.
        /// </summary>
        private void SetNavigationPages()
        {
            // IsNewSite alone picks the page. removeProtection is read later, by wp2_OptB's Show
            // handlers.
            if (this.IsNewSite)
            {
                this.navControl.NextPage = this.wp2_OptA_NewSite;
                this.navControl.PreviousPage = this.wp1_WebSiteSelect;
            }
            else
            {
                this.navControl.NextPage = this.wp2_OptB_ExistingSite;
                this.navControl.PreviousPage = this.wp1_WebSiteSelect;
            }            
        }

        #endregion

        #region Select Unprotected Site

        /// <summary>
        /// Populates the Unprotected list when that page is initialized
        /// </summary>
        private void wp2_OptA_NewSite_ShowFromNext(object sender, System.EventArgs e)
        {
            // Clears the selection label before the list is refilled, so no earlier choice is
            // shown.
            this.lbl_SelectedUnprotectedSite.Text = "";
            this.navControl.NextPage = this.wp3_ProtectionSettings;
            this.navControl.PreviousPage = this.wp1_WebSiteSelect;
            this.DisableNextButton();
            // The list is rebuilt on each forward entry, so an earlier selection is lost. Next
            // stays disabled until a row is picked.
            this.PopulateUnprotectedList();                
        }

        private void PopulateUnprotectedList()
        {
            // Clearing Items also clears the selection. selectedWebsiteIndex keeps its earlier
            // value until a row is picked.
            this.lst_UnprotectedSites.Items.Clear();
            this.lbl_SelectedUnprotectedSite.Text = "";
            // Holds the row built for the current entry. It stays null for a protected child
            // entry, which is then skipped.
            ListViewItem lstViewItem=null;
            this.DisableNextButton();

            // One pass over the snapshot, so rows appear in webSiteList order.
            for(int i=0; i < webSiteList.Count; i++)
            {
                //if site is main site
                if(webSiteList[i].IsMainSite == true)
                {
                    // Main sites are always listed, marked and greyed out when protected.
                    // Protected child entries are left out.
                    if(webSiteList[i].IsProtectedSite)
                    {
                        // lst_UnprotectedSites_SelectedIndexChanged spots protected rows by the
                        // word "protected" in this text, so the word must stay in the label.
                        lstViewItem = new ListViewItem("WebSite  {protected}");
                        lstViewItem.ForeColor = Color.LightGray;
                    }
                    else
                    {
                        lstViewItem = new ListViewItem("WebSite");
                    }
                    
                    // The tag holds WebSiteIndex as text and is parsed back with Convert.ToInt16
                    // on selection.
                    lstViewItem.Tag = webSiteList[i].WebSiteIndex.ToString();
                    // The second column shows FriendlyDisplayName, and the first column holds the
                    // type label built above.
                    lstViewItem.SubItems.Add(webSiteList[i].FriendlyDisplayName);                    
                }
                else
                {
                    if(webSiteList[i].IsProtectedSite == false)
                    {
                        
                        // The type label is chosen by IsVirtualDirectory first, then
                        // IsApplication, and "Undetermined" otherwise.
                        if (webSiteList[i].IsVirtualDirectory)
                        {
                            lstViewItem = new ListViewItem("    -> Virtual Directory");
                        }
                        else if( webSiteList[i].IsApplication)
                        {
                            lstViewItem = new ListViewItem("    -> Application");
                        }
                        else
                        {
                            lstViewItem = new ListViewItem("    -> Undetermined");
                        }

                        lstViewItem.Tag = webSiteList[i].WebSiteIndex.ToString();
                        
                        lstViewItem.SubItems.Add(webSiteList[i].FriendlyDisplayName);
                        
                    }
                }
                    
                if (lstViewItem != null)
                {
                    this.lst_UnprotectedSites.Items.Add(lstViewItem);
                    // The reset is needed because protected child entries create no item. Without
                    // it, the previous item would be added again on those passes.
                    lstViewItem=null;
                }
            }
        }

        /// <summary>
        /// Coming back from the settings page keeps the list and its selection as they were. Only
        /// the navigation targets are reset.
        /// </summary>
        private void wp2_OptA_NewSite_ShowFromBack(object sender, System.EventArgs e)
        {
            this.navControl.NextPage = this.wp3_ProtectionSettings;
            this.navControl.PreviousPage = this.wp1_WebSiteSelect;
        }

        /// <summary>
        /// Back returns to the mode page named in navControl.
        /// </summary>
        private void wp2_OptA_NewSite_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
        }

        private void wp2_OptA_NewSite_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
            // Site details are copied into summaryContainer when leaving the page. Later pages and
            // Finish read them from there, not from the selection.
            this.summaryContainer.RegKeypath = this.GetWebsiteRegistryKeyFromSelectedWebsiteID(this.selectedWebsiteIndex);

            this.summaryContainer.SelectedSiteFullUrl = this.GetWebsiteFullUrlFromSelectedWebsiteIndex(this.selectedWebsiteIndex);
            // All three lookups search by WebSiteIndex. If no entry matches, RegKeypath and
            // SelectedSiteFullUrl become null and IsMainSite becomes false.
            this.summaryContainer.IsMainSite = this.isSiteMainSite(this.selectedWebsiteIndex);
           
        }

        /// <summary>
        /// Records the picked row's WebSiteIndex and either shows the site's name and enables Next,
        /// or blocks Next when the row is a protected main site.
        /// </summary>
        private void lst_UnprotectedSites_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ListView lv = (ListView)sender;
            String siteName = null;
            
            for (int i = 0; i < lv.SelectedItems.Count; i++)
            {
                // The last selected row wins. An event with no selected rows leaves siteName null,
                // so nothing changes.
                this.selectedWebsiteIndex = Convert.ToInt16(lv.SelectedItems[i].Tag);
                //store text to check if current site is protected.
                siteName = lv.SelectedItems[i].Text;
            }

            if (siteName != null)
            {
                // Contains is case-sensitive. It matches the lowercase word in the "WebSite
                // {protected}" label.
                if (siteName.Contains("protected"))
                {
                    this.lbl_SelectedUnprotectedSite.Text = "The Selected Site Is Currently Protected";
                    DisableNextButton();
                }
                else
                {
                    // WebSiteIndex from the tag is used here as a position in webSiteList. This
                    // holds only while the two agree.
                    this.lbl_SelectedUnprotectedSite.Text = this.webSiteList[this.selectedWebsiteIndex].FriendlyDisplayName;
                    EnableNextButton();
                }
            }
        
        }
        #endregion
       
        #region Select Protected Sites
        /// <summary>
        /// A forward entry rebuilds the protected list and sets Next: the summary in remove mode,
        /// the settings page otherwise. It then words the caption for the mode.
        /// </summary>
        private void wp2_OptB_ExistingSite_ShowFromNext(object sender, System.EventArgs e)
        {
            this.lst_ProtectedSites.Items.Clear();
            this.lbl_SelectedProtectedSite.Text = "";
            // In remove mode Next goes straight to the summary and skips the settings, address and
            // group pages.
            this.navControl.PreviousPage = this.wp1_WebSiteSelect;      
            if(this.removeProtection)
            {
                this.navControl.NextPage = this.wp6_Summary;
            }
            else
            {
                this.navControl.NextPage = this.wp3_ProtectionSettings;
            }
            this.DisableNextButton();
           

            // Only protected entries are listed here, and none are greyed out.
            for(int i=0; i < webSiteList.Count; i++)
            {
                if(webSiteList[i].IsProtectedSite)
                {
                    // A new item is built for each protected entry, so each one adds exactly one
                    // row.
                    ListViewItem lstViewItem;
                    //if site is main site
                    if(webSiteList[i].IsMainSite == true)
                    {
                        lstViewItem = new ListViewItem("WebSite");
                        lstViewItem.Tag = webSiteList[i].WebSiteIndex.ToString();
                        lstViewItem.SubItems.Add(webSiteList[i].FriendlyDisplayName);
                        
                    }
                    else
                    {
                        if (webSiteList[i].IsVirtualDirectory)
                        {
                            lstViewItem = new ListViewItem("    -> Virtual Directory");
                        }
                        else if( webSiteList[i].IsApplication)
                        {
                            lstViewItem = new ListViewItem("    -> Application");
                        }
                        else
                        {
                            lstViewItem = new ListViewItem("    -> Undetermined");
                        }

                         lstViewItem.Tag = webSiteList[i].WebSiteIndex.ToString();
                        
                        lstViewItem.SubItems.Add(webSiteList[i].FriendlyDisplayName);
                    }
                    // The row is added inside the protected test, so unprotected entries never
                    // appear here.
                    this.lst_ProtectedSites.Items.Add(lstViewItem);                    
                }
            }
            
            if (this.removeProtection)
            {
                label10.Text = "AuthAnvil Protection Will Be Removed From Following Web Directory:";
            }
            else
            {
                label10.Text = "Currently Protected Path:";
                
            }

        }

        /// <summary>
        /// Keeps the last selected row's WebSiteIndex. The list is single-select, so at most one
        /// row is read.
        /// </summary>
        private void lst_ProtectedSites_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ListView lv = (ListView)sender;

            for (int i = 0; i < lv.SelectedItems.Count; i++)
            {
                this.selectedWebsiteIndex = Convert.ToInt16(lv.SelectedItems[i].Tag);
            }

            // This also runs when the selection is cleared; the label is then emptied and Next
            // disabled until a row is picked again.
            if (lv.SelectedItems.Count > 0)
            {
                // As on the new-site page, the WebSiteIndex is used here as a position in
                // webSiteList.
                this.lbl_SelectedProtectedSite.Text = this.webSiteList[this.selectedWebsiteIndex].FriendlyDisplayName;
                this.EnableNextButton();
            }
            else
            {
                this.lbl_SelectedProtectedSite.Text = "";
                this.DisableNextButton();
            }
        }

        /// <summary>
        /// Returning here from later pages keeps the list and its selection, and works out the next
        /// page again from removeProtection.
        /// </summary>
        private void wp2_OptB_ExistingSite_ShowFromBack(object sender, System.EventArgs e)
        {
            this.navControl.PreviousPage = this.wp1_WebSiteSelect;
            if(this.removeProtection)
            {
                this.navControl.NextPage = this.wp6_Summary;
            }
            else
            {
                this.navControl.NextPage = this.wp3_ProtectionSettings;
            }
        }

        /// <summary>
        /// Copies the chosen site's key path, full URL and main-site flag in every mode. This
        /// includes removal, where the Finish handler reads IsMainSite.
        /// </summary>
        private void wp2_OptB_ExistingSite_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
            this.summaryContainer.RegKeypath = this.GetWebsiteRegistryKeyFromSelectedWebsiteID(this.selectedWebsiteIndex);
            this.summaryContainer.SelectedSiteFullUrl = this.GetWebsiteFullUrlFromSelectedWebsiteIndex(this.selectedWebsiteIndex);
            this.summaryContainer.IsMainSite = this.isSiteMainSite(this.selectedWebsiteIndex);
        
            

        }

        private void wp2_OptB_ExistingSite_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
        }
        #endregion

        #region Protection Settings
        /// <summary>
        /// Sets Back to the site list that matches the mode and fills the service fields. The next
        /// page is always the address page.
        /// </summary>
        private void wp3_ProtectionSettings_ShowFromNext(object sender, System.EventArgs e)
        {
            if(this.IsNewSite)
            {
                this.navControl.PreviousPage = this.wp2_OptA_NewSite;
                // A new site starts from the service URL stored in the registry. The other fields
                // keep whatever they held.
                this.txt_AAServiceUrl.Text = RegistryOperations.GetAuthAnvilServiceURL();
            }
            else
            {
                this.navControl.PreviousPage = this.wp2_OptB_ExistingSite;
                //if not a new site get path name from registry using site index
                string key = this.GetWebsiteRegistryKeyFromSelectedWebsiteID(this.selectedWebsiteIndex);
                // Key paths are compared ignoring case. A match also records
                // selectedRegContainerIndex, which the address and group pages use to find the
                // same entry. With no match, both the fields and that index keep their earlier
                // values.
                for (int i=0; i < this.registryList.Count; i++)
                {
                    // key is null when no site entry has this selectedWebsiteIndex, and
                    // key.ToUpper() then throws NullReferenceException.
                    if(key.ToUpper() == this.registryList[i].RegistryKeyPath.ToUpper())
                    {
                        txt_AAServiceUrl.Text = this.registryList[i].ServiceURL;
                        this.txt_SecondaryServiceURL.Text = this.registryList[i].SecondaryServiceURL;
                        this.txt_SiteID.Text = this.registryList[i].SiteID;
                        this.txt_SecondarySiteID.Text = this.registryList[i].SecondarySiteID;
                        this.selectedRegContainerIndex = this.registryList[i].RegistryKeyIndex;
                        
                    }
                    
                }
                
            }
            this.navControl.NextPage = this.wp4_IPOverride;
        }

        private void wp3_ProtectionSettings_ShowFromBack(object sender, System.EventArgs e)
        {
            if(this.IsNewSite)
            {
                this.navControl.PreviousPage = this.wp2_OptA_NewSite;
            }
            else
            {
                this.navControl.PreviousPage = this.wp2_OptB_ExistingSite;
            }
            this.navControl.NextPage = this.wp4_IPOverride;
        }

        /// <summary>
        /// Copies the four text fields into summaryContainer exactly as typed. None is checked
        /// here, so an empty field is stored empty.
        /// </summary>
        private void wp3_ProtectionSettings_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
            this.summaryContainer.WebServiceURL = this.txt_AAServiceUrl.Text;
            this.summaryContainer.WebServiceSecondaryURL = this.txt_SecondaryServiceURL.Text;
            this.summaryContainer.SiteID = this.txt_SiteID.Text;
            this.summaryContainer.SecondarySiteID = this.txt_SecondarySiteID.Text;
            // The session timeout is always written as "20", whatever was stored before.
            this.summaryContainer.SessionTimeout = "20";
        }

        /// <summary>
        /// Back goes to whichever site list the Show handlers set for the mode.
        /// </summary>
        private void wp3_ProtectionSettings_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
           
        }

        #endregion
       
        #endregion

        #region IP overrides Form Code

        #region Navigation Methods
        /// <summary>
        /// Returning from the groups page keeps the address list as it was and only resets
        /// navigation.
        /// </summary>
        private void wp4_IPOverride_ShowFromBack(object sender, System.EventArgs e)
        {
            
            this.navControl.NextPage = this.wp5_AuthorizedGroups;
            this.navControl.PreviousPage = this.wp3_ProtectionSettings;

        }

        private void wp4_IPOverride_ShowFromNext(object sender, System.EventArgs e)
        {
            
            this.navControl.NextPage = this.wp5_AuthorizedGroups;
            this.navControl.PreviousPage = this.wp3_ProtectionSettings;
            // Entering this page forward always rebuilds the list. A new site starts empty and an
            // existing one reloads from the registry, so additions made on an earlier visit are
            // lost.
            if (this.lst_AllowedIPs.Items.Count > 0)
            {
                lst_AllowedIPs.Items.Clear();
            }
            
            // Both buttons start disabled in either mode. Add waits for a valid address and Remove
            // waits for a selection.
            if(this.IsNewSite)
            {
                
                btn_RemoveIp.Enabled = false;
                this.btn_AddIP.Enabled = false;
                
            }
            else
            {
                btn_RemoveIp.Enabled = false;
                this.btn_AddIP.Enabled = false;
                // Only the entry whose RegistryKeyIndex matches is loaded. If none matches, the
                // list stays empty.
                for (int i=0; i < this.registryList.Count; i ++)
                {
                    // Matched by the index recorded on the settings page, not by key path.
                    if(this.registryList[i].RegistryKeyIndex == this.selectedRegContainerIndex)
                    {
                        // put contents of registry (whitelisted ips) into a list first then display that list
                        String resultValue = this.registryList[i].WhiteListedIPs;
                        // Splitting on ';' leaves an empty last entry for the trailing separator.
                        // The length check drops it and any empty gaps.
                        String[] result = resultValue.Split(';');
                        for (int b=0; b < result.Length; b++)
                        {
                            if(result[b].Length > 0)
                            {
                                lst_AllowedIPs.Items.Add(result[b]);
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Back returns to the settings page named in navControl.
        /// </summary>
        private void wp4_IPOverride_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
            // Only the address fields are cleared. The list of allowed addresses is kept.
            ClearAllControls();
            
        }

        private void wp4_IPOverride_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
            // Starting from null means an empty list stores null, not an empty string.
            string resultString = null;
            ClearAllControls();
            
            for(int x=0; x < this.lst_AllowedIPs.Items.Count; x++)
            {
                resultString = resultString + lst_AllowedIPs.Items[x].ToString() + ";";
            }
            
            this.summaryContainer.WhiteListedIps = resultString;
            
        }
        #endregion
        
        #region Misc Procedural Methods
        /// <summary>
        /// Shows the range-end panel while checked and hides it when cleared, including when
        /// btn_AddIP_Click clears it.
        /// </summary>
        private void chk_UseIPRange_CheckedChanged(object sender, System.EventArgs e)
        {
            if (chk_UseIPRange.Checked == true)
            {
                pan_IPRangeTo.Visible = true;
            }
            else
            {
                pan_IPRangeTo.Visible = false;
            }
        }
        
        /// <summary>
        /// When the button is clicked this just validates the IP and adds it to the list.
        /// </summary>
        private void btn_AddIP_Click(object sender, System.EventArgs e)
        {
            // Any error tooltip left by the octet boxes is removed before the address is read.
            IPControlControl.RemoveToolTip();
            string Ip = null;
            string IPList = null;
            // Raised for the length of this method so that the Clear calls below skip the
            // validation, tooltips and focus moves in the octet handlers. Each Clear fires
            // TextChanged on its box. The flag is lowered again at the end on every path.
            this.addButtonClicked = true;

            IPList = this.txt_IPOne.Text + "." + this.txt_IPTwo.Text + "." + this.txt_IPThree.Text + "." + this.txt_IPFour.Text;
            
            // Case-insensitive match on the full from-address. In range mode this checks only the
            // first address.
            if (!CheckListItemExistsInList(lst_AllowedIPs, IPList))
            {
                if (this.chk_UseIPRange.Checked == true)
                {
                    // An empty range end gives a warning and, unlike the other range warnings,
                    // leaves Create Range checked.
                    if(this.txt_ToIpFour.Text != "")
                    {
                        //minimum value must be lower than range value
                        if(Convert.ToInt16(this.txt_IPFour.Text) < Convert.ToInt16(this.txt_ToIpFour.Text))
                        {
                            // Both ends are parsed as Int16, and the end must be strictly greater,
                            // so equal values are rejected below. The range is inclusive: from
                            // .250 to .255 adds six addresses.
                            int startOfRange = Convert.ToInt16(this.txt_IPFour.Text);
                            int endOfRange = Convert.ToInt16(this.txt_ToIpFour.Text);

                            for (int i=startOfRange;i<endOfRange + 1; i++)
                            {
                                // The first three octets come from the lbl_ToIp labels, which the
                                // from-octet handlers keep equal to the typed values.
                                Ip = this.lbl_ToIpOne.Text + "." + this.lbl_ToIpTwo.Text + "." + this.lbl_ToIpThree.Text + "." + i.ToString();
                                // Addresses already in the list are skipped without a message.
                                // Only the from-address gets the duplicate warning.
                                if (!CheckListItemExistsInList(lst_AllowedIPs,Ip))
                                {
                                    // The cap is checked before each single add. A range therefore
                                    // stops part way once the list is full and keeps what was
                                    // already added.
                                    if (lst_AllowedIPs.Items.Count < 1500)
                                    {
                                        lst_AllowedIPs.Items.Add(Ip);
                                    }
                                    else
                                    {
                                        MessageBox.Show("The maximum number of white listed Ip's is 1500.", "Too many white listed Ips", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                        // Unchecking before the break hides the range panel. The
                                        // same is done again after the loop.
                                        this.chk_UseIPRange.Checked = false;
                                        break;
                                    
                                    }
                                }
                            }
                            // Unchecking hides the range-end panel through
                            // chk_UseIPRange_CheckedChanged.
                            this.chk_UseIPRange.Checked = false;
                        }
                        else
                        {
                            // Equal or reversed ends, such as .20 to .20 or .30 to .20, reach this
                            // warning, and Create Range is unchecked.
                            MessageBox.Show("The range entered must be greater than the from range value.", "Invalid Range Detected", MessageBoxButtons.OK , MessageBoxIcon.Warning);
                            this.chk_UseIPRange.Checked = false;
                        }
                    }
                    else
                    {
                        MessageBox.Show("You must enter a value for the Range", "Invalid Range Detected", MessageBoxButtons.OK , MessageBoxIcon.Warning);
                    }
                }
                else
                {
                     // Single-address mode uses the same cap of 1500. At the cap the address is
                     // not added and only the warning is shown.
                     if (lst_AllowedIPs.Items.Count < 1500)
                     {
                        lst_AllowedIPs.Items.Add(IPList);
                     }
                     else
                     {
                         MessageBox.Show("The maximum number of white listed Ip's is 1500.", "Too many white listed Ips", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                     }
                   
                }
                // The fields are cleared on every outcome except a duplicate from-address,
                // including after a range or cap warning.
                this.txt_IPFour.Clear();
                this.txt_IPOne.Clear();
                this.txt_IPThree.Clear();
                this.txt_IPTwo.Clear();
                this.txt_ToIpFour.Clear();
                this.lbl_ToIpOne.Text = "";
                this.lbl_ToIpTwo.Text = "";
                this.lbl_ToIpThree.Text = "";
                
                // Add and Create Range stay disabled until an octet handler sees a complete valid
                // address again.
                this.btn_AddIP.Enabled = false;
                this.chk_UseIPRange.Enabled = false;
            }
            else
            {
                // On a duplicate, the typed fields and button states are left as they are, so the
                // user can edit the address.
                MessageBox.Show("IP address: " + IPList + " already exists in allowed IP address list", "Duplicate IP Address Detected", MessageBoxButtons.OK,MessageBoxIcon.Warning);
            }
            this.addButtonClicked = false;
        }

        private void btn_RemoveIp_Click(object sender, System.EventArgs e)
        {
             // Snapshot of the current selection. Several rows can be selected because the list is
             // MultiExtended.
             ListBox.SelectedObjectCollection lbs =this.lst_AllowedIPs.SelectedItems;
             string [] result = new string[lbs.Count];
            // The selected items are copied out first, because removing from Items changes
            // SelectedItems while it is being read.
            for (int i=0;i<lbs.Count;i++)
            {
                result[i] = lbs[i].ToString();
            }

            for (int i = 0; i < result.Length; i++ )
            {
               if (result[i] != null)
                {
                    // Remove deletes the first item equal to each copied string.
                    lst_AllowedIPs.Items.Remove(result[i]);
                }
            }
            // The button stays off until the selection changes again.
            btn_RemoveIp.Enabled = false;
        }

        #endregion

        #region Textbox Code
        /// <summary>
        /// Skipped while btn_AddIP_Click clears the boxes. Otherwise it checks the first octet and
        /// copies it to lbl_ToIpOne so a range end shares it. It moves focus on when the octet is
        /// finished, and enables Add and Create Range only when the whole from-address is valid.
        /// </summary>
        private void txt_IPOne_TextChanged(object sender, System.EventArgs e)
        {
            if(!this.addButtonClicked)
            {
                // result receives the octet text as returned by CheckForPeriod, and the later
                // checks and the mirrored label use it.
                string result =null;
                bool addButtonEnabled = false;

                //reset the text color to white
                IPControlControl.RemoveToolTip();

                // A true result counts as one reason to move focus to the next box.
                moveFocus = IPControlControl.CheckForPeriod(txt_IPOne.Text, out result);
                if(moveFocus == true)
                {
                    this.moveFocusNext++;
                }

                if(IPControlControl.CheckFirstOctet(result) == true)
                {
                    // Writing Text raises TextChanged again only when result differs from what was
                    // typed, so the nested call sees the cleaned value.
                    txt_IPOne.Text = result;
                    // Three characters is the box's MaxLength, so a full octet moves focus on.
                    if(result.Length >2)
                    {
                        this.moveFocusNext++;
                    }

                    // The range end reuses the first three octets of the from-address. Only its
                    // fourth octet is typed.
                    this.lbl_ToIpOne.Text = result;
                    addButtonEnabled = IPControlControl.IsValidFromIP(this.pan_IPFrom);
                }
                else
                {
                    // An invalid octet shows a tooltip on this box and cancels any pending focus
                    // move, so focus stays here for correction.
                    IPControlControl.DisplayToolTipError(this.txt_IPOne,this.pan_IPFrom);
                    this.moveFocusNext = 0;
                    
                }

                // Any count above zero moves focus once and resets the counter, however many
                // reasons were counted.
                if(this.moveFocusNext >0)
                {
                    txt_IPTwo.Focus();
                    this.moveFocusNext=0;
                }

                if(addButtonEnabled)
                {
                    this.btn_AddIP.Enabled = true;
                    this.chk_UseIPRange.Enabled = true;
                }
                else
                {
                    this.btn_AddIP.Enabled = false;
                    this.chk_UseIPRange.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Same flow as the first octet, plus the leading-zero rule below.
        /// </summary>
        private void txt_IPTwo_TextChanged(object sender, System.EventArgs e)
        {
             if (!this.addButtonClicked)
             {
                string result =null;
                bool addButtonEnabled = false;
                //reset the text color to white
                IPControlControl.RemoveToolTip();

                moveFocus = IPControlControl.CheckForPeriod(txt_IPTwo.Text, out result);
                if(moveFocus == true)
                {
                    this.moveFocusNext++;
                }

                    //wipe out textboxes more than one char in length without numbers apart from 0
                    if(result.Length>1)
                    {
                        int zeroCount = 0;
                        // Any entry of two or more characters that starts with '0' collapses to
                        // "0" and moves focus on, so "05" becomes "0". Setting result ends the
                        // loop, because its length drops to 1. Entries made only of zeros, such as
                        // "000", take the same path.
                        for (int i=0;i < result.Length;i++)
                        {
                            if(result[i]=='0')
                            {
                                zeroCount++;
                            }
                            //test for only first 000 being entered
                            if(result[0]=='0')
                            {
                                result = "0";
                                    this.moveFocusNext++;
                            }
                        }

                        // With "50" the loop finds one zero in two characters, so the text stays
                        // "50". With "05" both the loop and this test fire, and moveFocusNext
                        // rises by two.
                        if(zeroCount==result.Length)
                        {
                            //test for only 000 being entered
                            result = "0";
                            this.moveFocusNext++;
                        }
                    }

                if(IPControlControl.CheckSecondOctet(result)==true)
                {
                    txt_IPTwo.Text = result;
                    if(result.Length>2)
                    {
                        this.moveFocusNext++;
                    }

                    // Mirrors the octet into the range panel's second label, so a range uses the
                    // same second octet.
                    this.lbl_ToIpTwo.Text = result;
                    addButtonEnabled = IPControlControl.IsValidFromIP(this.pan_IPFrom);
                }
                else
                {
                    IPControlControl.DisplayToolTipError(this.txt_IPTwo,this.pan_IPFrom);
                    this.moveFocusNext = 0;
                    
                }

                if(this.moveFocusNext >0)
                {
                    txt_IPThree.Focus();
                    this.moveFocusNext=0;
                }

                if(addButtonEnabled)
                {
                    this.btn_AddIP.Enabled = true;
                    this.chk_UseIPRange.Enabled = true;
                }
                else
                {
                    this.btn_AddIP.Enabled = false;
                    this.chk_UseIPRange.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Third octet. It has the same leading-zero handling as the second, is checked by
        /// CheckThirdOctet, is mirrored into lbl_ToIpThree and moves focus on to txt_IPFour.
        /// </summary>
        private void txt_IPThree_TextChanged(object sender, System.EventArgs e)
        {
             if (!this.addButtonClicked)
             {
                string result =null;
                bool addButtonEnabled = false;
                //reset the text color to white
                IPControlControl.RemoveToolTip();

                moveFocus = IPControlControl.CheckForPeriod(txt_IPThree.Text, out result);
                if(moveFocus == true)
                {
                    this.moveFocusNext++;
                }

                    //wipe out textboxes with only 0's just one char in length 
                    
                    if(result.Length>1)
                    {
                        int zeroCount = 0;
                        // Same leading-zero rule as the second octet: "07" or "000" becomes "0"
                        // and focus moves on.
                        for (int i=0;i < result.Length;i++)
                        {
                            if(result[i]=='0')
                            {
                                zeroCount++;
                            }
                            //test for only first 000 being entered
                            if(result[0]=='0')
                            {
                                result = "0";
                                    this.moveFocusNext++;
                            }
                        }

                        if(zeroCount==result.Length)
                        {
                            //test for only 000 being entered
                            result = "0";
                            this.moveFocusNext++;
                        }
                    }

                if(IPControlControl.CheckThirdOctet(result)==true)
                {
                    txt_IPThree.Text = result;
                    if(result.Length>2)
                    {
                        this.moveFocusNext++;
                    }

                    this.lbl_ToIpThree.Text = result;
                    addButtonEnabled = IPControlControl.IsValidFromIP(this.pan_IPFrom);
                }
                else
                {
                    IPControlControl.DisplayToolTipError(this.txt_IPThree,this.pan_IPFrom);
                    this.moveFocusNext = 0;
                    
                }

                if(this.moveFocusNext >0)
                {
                    txt_IPFour.Focus();
                    this.moveFocusNext=0;
                }

                if(addButtonEnabled)
                {
                    this.btn_AddIP.Enabled = true;
                    this.chk_UseIPRange.Enabled = true;
                }
                else
                {
                    this.btn_AddIP.Enabled = false;
                    this.chk_UseIPRange.Enabled = false;
                }
             }
        }

        /// <summary>
        /// The fourth octet has no copy in the range panel. The range end has its own box.
        /// </summary>
        private void txt_IPFour_TextChanged(object sender, System.EventArgs e)
        {
             if (!this.addButtonClicked)
             {
                string result =null;
                bool addButtonEnabled = false;
                //reset the text color to white
                IPControlControl.RemoveToolTip();

                moveFocus = IPControlControl.CheckForPeriod(txt_IPFour.Text, out result);
                if(moveFocus == true)
                {
                    this.moveFocusNext++;
                }

                // Unlike the middle octets, there is no leading-zero collapse here, so "05" is
                // passed to CheckFourthOctet unchanged.
                if(IPControlControl.CheckFourthOctet(result)==true)
                {
                    txt_IPFour.Text = result;
                    if(result.Length>2)
                    {
                        this.moveFocusNext++;
                    }

                    addButtonEnabled = IPControlControl.IsValidFromIP(this.pan_IPFrom);
                }
                else
                {
                    IPControlControl.DisplayToolTipError(this.txt_IPFour,this.pan_IPFrom);
                    this.moveFocusNext = 0;
                    
                }

                if(this.moveFocusNext >0)
                {
                    // A finished fourth octet moves focus to Add.
                    btn_AddIP.Focus();
                    this.moveFocusNext=0;
                }

                if(addButtonEnabled)
                {
                    this.btn_AddIP.Enabled = true;
                    this.chk_UseIPRange.Enabled = true;
                }
                else
                {
                    this.btn_AddIP.Enabled = false;
                    this.chk_UseIPRange.Enabled = false;
                }
             }
        }

        /// <summary>
        /// It drives the same two controls as the from-octets, so an invalid range end turns Add
        /// and Create Range off even while the from-address is valid.
        /// </summary>
        private void txt_ToIpFour_TextChanged(object sender, System.EventArgs e)
        {
             if (!this.addButtonClicked)
             {
                string result =null;
                bool addButtonEnabled = false;
                //reset the text color to white
                IPControlControl.RemoveToolTip();

                moveFocus = IPControlControl.CheckForPeriod(txt_ToIpFour.Text, out result);
                if(moveFocus == true)
                {
                    this.moveFocusNext++;
                }

                // The range end is a fourth octet too, so the same CheckFourthOctet test applies.
                if(IPControlControl.CheckFourthOctet(result)==true)
                {
                    txt_ToIpFour.Text = result;
                    if(result.Length>2)
                    {
                        this.moveFocusNext++;
                    }

                    // The range end is checked against pan_IPRangeTo, whose first three octets are
                    // labels copied from the from-address.
                    addButtonEnabled = IPControlControl.IsValidToIP(this.pan_IPRangeTo);
                }
                else
                {
                    IPControlControl.DisplayToolTipError(this.txt_ToIpFour,this.pan_IPRangeTo);
                    this.moveFocusNext = 0;
                    
                }

                if(this.moveFocusNext >0)
                {
                    // A finished range end moves focus to Add, as the fourth from-octet does.
                    btn_AddIP.Focus();
                    this.moveFocusNext=0;
                }

                if(addButtonEnabled)
                {
                    this.btn_AddIP.Enabled = true;
                    this.chk_UseIPRange.Enabled = true;
                }
                else
                {
                    this.btn_AddIP.Enabled = false;
                    this.chk_UseIPRange.Enabled = false;
                }
             }
        }

        private void txtm_IpAddress_Leave(object sender, System.EventArgs e)
        {
            this.btn_AddIP.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Any selection change turns Remove on, including one that empties the selection.
        /// btn_RemoveIp_Click then copies nothing and removes nothing.
        /// </summary>
        private void lst_AllowedIPs_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            
            this.btn_RemoveIp.Enabled = true;
            
        }
       

        #endregion

        #region Authorized Groups Form Code
        /// <summary>
        /// Runs once, from PopulateLists. It picks domain or local groups, adds their text to the
        /// combo, adds Everyone and enables the combo. Add Group stays off until an item is
        /// selected.
        /// </summary>
        private void LoadDomainLocations()
        {
            this.btn_AddGroup.Enabled = false;
            this.domainUserGroups = new DomainUserGroups();
            this.domainList = this.domainUserGroups.GetVisibleDomains();

            // Domain security groups are offered when any domain is visible, otherwise local
            // groups.
            if(this.domainList.Count >0)
            {
                this.loadDomainGroups= true;
                this.groupList = this.domainUserGroups.GetDomainSecurityGroupsList();
            }
            else
            {
                this.loadDomainGroups = false;
                this.groupList = this.domainUserGroups.getLocalGroups();
            }
            
            // Groups are added by their ToString() text.
            for(int i=0; i < this.groupList.Count;i++)
            {
                this.cb_AvailableGroups.Items.Add(this.groupList[i].ToString());
            }
            // 'Everyone' is always offered. The combo is Sorted, so it is placed alphabetically
            // rather than last.
            this.cb_AvailableGroups.Items.Add("Everyone");
            this.cb_AvailableGroups.Enabled=true;            
        }
        
        /// <summary>
        /// Add Group is enabled by a combo selection, and SelectedItem.ToString() below expects
        /// that selection to exist.
        /// </summary>
        private void btn_AddGroup_Click(object sender, System.EventArgs e)
        {
            // 'Everyone' excludes every other group. Adding it empties the list first, and adding
            // any other group empties the list if 'Everyone' is in it. Both tests ignore case.
            if(this.cb_AvailableGroups.SelectedItem.ToString().ToUpper()!= "EVERYONE")
            {
                // With ["Everyone"] in the list, adding "Admins" first empties it, giving
                // ["Admins"]. Adding "Everyone" to ["Admins","Users"] gives ["Everyone"].
                if (CheckForStringInListBox(this.lst_AllowedGroups, "Everyone"))
                {
                    this.lst_AllowedGroups.Items.Clear();
                }
            }
            else
            {
                this.lst_AllowedGroups.Items.Clear();
            }
            // The duplicate test and the added entry use the combo's Text, while the Everyone test
            // above uses SelectedItem.
            if (!CheckListItemExistsInList(lst_AllowedGroups, this.cb_AvailableGroups.Text))
            {
                this.lst_AllowedGroups.Items.Add(this.cb_AvailableGroups.Text);
                // Adding a group is what turns Next back on after the last group was removed.
                this.EnableNextButton();
            }
            else
            {
                MessageBox.Show("The group : '" + this.cb_AvailableGroups.Text + "' already exists in list", "Duplicate List Entry", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Case-insensitive search that stops at the first match. An empty list gives false.
        /// </summary>
        private bool CheckForStringInListBox(ListBox listToCheck, string itemToSearchFor)
        {
            
            bool result = false;
            for (int i=0;i < listToCheck.Items.Count;i++)
            {
                if(listToCheck.Items[i].ToString().ToUpper()== itemToSearchFor.ToUpper())
                {
                    result = true;
                    break;
                }

            }
            return result;
        }

        /// <summary>
        /// Any selection change in the combo, including the first, turns Add Group on.
        /// </summary>
        private void cb_AvailableGroups_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.btn_AddGroup.Enabled = true;
        }

        /// <summary>
        /// Remove Group is turned back off after each removal and on again by the next selection.
        /// </summary>
        private void lst_AllowedGroups_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.btn_RemoveGroup.Enabled = true;
        }

        /// <summary>
        /// Removes the selected group. If that empties the list, Next is disabled until a group is
        /// added again.
        /// </summary>
        private void btn_RemoveGroup_Click(object sender, System.EventArgs e)
        {
            this.lst_AllowedGroups.Items.Remove(this.lst_AllowedGroups.SelectedItem);
            //disable next control if listbox is empty.
            if(this.lst_AllowedGroups.Items.Count == 0)
            {
                this.DisableNextButton();
            }
            this.btn_RemoveGroup.Enabled = false;
        }
        
        /// <summary>
        /// Coming back from the summary keeps the group list as it is and only resets navigation.
        /// </summary>
        private void wp5_AuthorizedGroups_ShowFromBack(object sender, System.EventArgs e)
        {
            this.navControl.NextPage = this.wp6_Summary;
            this.navControl.PreviousPage = this.wp4_IPOverride;
        }

        /// <summary>
        /// A forward entry sets navigation and then fills the list. A new site keeps its list or
        /// starts with Everyone, and an existing site reloads the stored groups.
        /// </summary>
        private void wp5_AuthorizedGroups_ShowFromNext(object sender, System.EventArgs e)
        {
            this.navControl.NextPage = this.wp6_Summary;
            this.navControl.PreviousPage = this.wp4_IPOverride;

            if(this.IsNewSite)
            {
                // A new site defaults to 'Everyone' when no group has been chosen yet. An existing
                // list is kept across visits.
                if(this.lst_AllowedGroups.Items.Count == 0)
                {
                    this.lst_AllowedGroups.Items.Add("Everyone");
                }
            }
            else
            {
                //must refresh control and populate with existing list
                //But first clear items in list.
                this.lst_AllowedGroups.Items.Clear();

                for (int i=0; i < this.registryList.Count; i ++)
                {
                    if(this.registryList[i].RegistryKeyIndex == this.selectedRegContainerIndex)
                    {
                        // put contents of registry into a list first then display that list
                        String resultValue = this.registryList[i].AuthorizedGroups;
                        // Stored groups are ';'-separated. For example, "Admins;Users;" splits
                        // into "Admins", "Users" and an empty trailing entry.
                        String[] result = resultValue.Split(';');
                        for (int b=0; b < result.Length; b++)
                        {
                            // Entries of one character or less are dropped. This covers the empty
                            // entry after the trailing ';'.
                            if(result[b].Length > 1)
                            {
                                lst_AllowedGroups.Items.Add(result[b]);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Back goes to the address page named in navControl.
        /// </summary>
        private void wp5_AuthorizedGroups_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
            // An existing site's groups are reloaded on its next visit; cleared here, they are not
            // taken for a new site's own choice should the mode change.
            if (!this.IsNewSite)
            {
                this.lst_AllowedGroups.Items.Clear();
            }
        }

        private void wp5_AuthorizedGroups_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.NextPage;
            string resultString = null;

            for(int x=0; x < this.lst_AllowedGroups.Items.Count; x++)
            {
                // Same ';'-terminated format as the address list, e.g. "Everyone;". An empty list
                // gives null.
                resultString = resultString + lst_AllowedGroups.Items[x].ToString() + ";";
            }

            this.summaryContainer.AllowedGroups = resultString;
        }
       
        #endregion

        #region Finished Page
        private void wp6_Summary_ShowFromBack(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// This also sets Back. It leads to the group page when settings were added or edited, and
        /// to the site list when removing.
        /// </summary>
        private void wp6_Summary_ShowFromNext(object sender, System.EventArgs e)
        {
            String SummaryText = null;
            String actionText = null;

            if (this.IsNewSite)
            {
                // selectedWebsiteIndex is used here as a position in webSiteList too. A new site
                // shows the bare name, while the other two modes wrap it in quotes.
                SummaryText = this.webSiteList[this.selectedWebsiteIndex].FriendlyDisplayName;
                actionText = "Protection will be added";
                this.navControl.PreviousPage = this.wp5_AuthorizedGroups;
            }
            else
            {
                if (this.removeProtection == true)
                {
                    this.navControl.PreviousPage = this.wp2_OptB_ExistingSite;
                    SummaryText = "The Web Directory '" + this.webSiteList[this.selectedWebsiteIndex].FriendlyDisplayName + "'";
                    actionText = "Protection will be removed";
                }
                else
                {
                    SummaryText = "The Web Directory '" + this.webSiteList[this.selectedWebsiteIndex].FriendlyDisplayName + "'";
                    actionText = "Protection will be modified";
                    this.navControl.PreviousPage = this.wp5_AuthorizedGroups;
                }
            }
            
            // The two labels show the directory and the action, and the Finish handler does not
            // read them.
            this.lbl_SummaryDisplaySite.Text = SummaryText;
            this.label5.Text = actionText;
            
        }

        /// <summary>
        /// Back follows the target set in ShowFromNext: the groups page, or the protected list in
        /// remove mode.
        /// </summary>
        private void wp6_Summary_CloseFromBack(object sender, Gui.Wizard.PageEventArgs e)
        {
            e.Page = this.navControl.PreviousPage;
           
        }
        
        /// <summary>
        /// Applies the chosen action. A new site gets registry keys, a handler mapping and, when
        /// nothing was protected before, the ISAPI/CGI allowance. Removal deletes the key and the
        /// mapping, and editing writes the keys again.
        /// </summary>
        private void wp6_Summary_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            // Startup folder of the running executable, to which the handler DLL's name is
            // appended.
            String dllPathName = System.Windows.Forms.Application.StartupPath;
            // The handler DLL is expected next to this executable.
            dllPathName += @"\AAWebLogon.dll";

            if (this.IsNewSite == true)
            {
                // All fields come from summaryContainer, filled as the earlier pages closed
                // forward.
                AAlogonRegistryContainer configContainer = new AAlogonRegistryContainer();

                configContainer.AuthorizedGroups = this.summaryContainer.AllowedGroups;
                configContainer.RegistryKeyPath = this.summaryContainer.RegKeypath;
                configContainer.ServiceURL = this.summaryContainer.WebServiceURL;
                configContainer.SecondaryServiceURL = this.summaryContainer.WebServiceSecondaryURL;
                configContainer.SessionTimeOut = this.summaryContainer.SessionTimeout;
                configContainer.WhiteListedIPs = this.summaryContainer.WhiteListedIps;
                configContainer.SiteID = this.summaryContainer.SiteID;
                configContainer.SecondarySiteID = this.summaryContainer.SecondarySiteID;
                
                // The registry entry is written before the handler mapping. For a new site no IIS
                // reset is offered.
                RegistryOperations.CreateWebSiteRegistryKeys(configContainer);
                
                // IsMainSite chooses between mapping the whole site by its full URL and mapping a
                // directory under a site.
                if(this.summaryContainer.IsMainSite == true)
                {
                    /* requires the DLL Handler Maps to be set first, otherwise when apply changes is clicked 
                     * a http://ServerNameOrIp/handlername.dll error shows up*/
                    
                    Scorpion.IIS7.IIS7_Operations.SetWebLogonHandlerMapping(this.summaryContainer.SelectedSiteFullUrl, dllPathName);
                }
                else
                {
                    // A child entry's full URL is split at its first '/'. "Default Web Site/app/dir"
                    // gives the site "Default Web Site" and the directory "app/dir".
                    String[] delimVal = {"/"};
                    // A count of 2 keeps any later slashes in the second part. A URL without '/'
                    // gives one part, and vDname[1] then throws IndexOutOfRangeException.
                    String [] vDname= this.summaryContainer.SelectedSiteFullUrl.Split(delimVal, 2, StringSplitOptions.None);
                    Scorpion.IIS7.IIS7_Operations.SetWebLogonHandlerMapping(vDname[0],vDname[1],dllPathName);
                    
                }

                // webSiteList reflects the state at start-up, so this is true only when no site
                // was protected before this run. Only in that case is the DLL set as allowed in
                // the ISAPI and CGI restrictions.
                if (! isThereAProtectedSite())
                {
                    Scorpion.IIS7.IIS7_Operations.SetIsapiCgiRestrictionToAllowed(dllPathName);
                }
                
            }
            else
            {
                if (this.removeProtection == true)
                {
                    
                    // Removal takes the key path from the selected site entry, not from
                    // summaryContainer.
                    RegistryOperations.DeleteRegistryEntry(this.webSiteList[this.selectedWebsiteIndex].RegistryKeyPath);
                    
                    // Main-site removal passes the entry's SiteName, not its SiteFullURL.
                    if(this.summaryContainer.IsMainSite == true)
                    {
                        //dosent matter if there are vd slashes as its a main site
                        Scorpion.IIS7.IIS7_Operations.RemoveWebLogonHandlerMapping(this.webSiteList[this.selectedWebsiteIndex].SiteName);
                    }
                    else
                    {
                        // Same split as when protecting: part 0 is the site and part 1 the
                        // directory.
                        String [] splitFullPath = this.webSiteList[this.selectedWebsiteIndex].SiteFullURL.Split(@"/".ToCharArray(), 2);
                        // The "/" string becomes a one-character separator array for Split, with
                        // the same limit of two parts.
                        Scorpion.IIS7.IIS7_Operations.RemoveWebLogonHandlerMapping(splitFullPath[0],splitFullPath[1]);
                        
                    }
                    
                }
                else
                {
                    //Modify the existing settings
                    AAlogonRegistryContainer configContainer = new AAlogonRegistryContainer();

                    // Same field copy as for a new site. The edited values go through the same
                    // CreateWebSiteRegistryKeys call, and no handler mapping is changed.
                    configContainer.AuthorizedGroups = this.summaryContainer.AllowedGroups;
                    configContainer.RegistryKeyPath = this.summaryContainer.RegKeypath;
                    configContainer.ServiceURL = this.summaryContainer.WebServiceURL;
                    configContainer.SecondaryServiceURL = this.summaryContainer.WebServiceSecondaryURL;
                    configContainer.SessionTimeOut = this.summaryContainer.SessionTimeout;
                    configContainer.WhiteListedIPs = this.summaryContainer.WhiteListedIps;
                    configContainer.SiteID = this.summaryContainer.SiteID;
                    configContainer.SecondarySiteID = this.summaryContainer.SecondarySiteID;
                
                    RegistryOperations.CreateWebSiteRegistryKeys(configContainer);                
                    
                }
                // Only the edit and remove paths reach this prompt.
                DialogResult iisResetResult = MessageBox.Show("You must reset IIS for any changes made to take effect, would you like to reset IIS now? ","RESET IIS REQUIRED",MessageBoxButtons.YesNo,MessageBoxIcon.Warning);
                // Only Yes starts IISRESET. No skips it, and the exit follows either way.
                if(iisResetResult == DialogResult.Yes)
                {
                    // IISRESET is started and not waited for, and the wizard exits right after.
                    ProcessStartInfo resetIis = new ProcessStartInfo("IISRESET");
                    Process.Start(resetIis);
                }
            }
            // Every Finish path ends the application here.
            Application.ExitThread();
            
        }
        #endregion

        #region Other methods

        /// <summary>
        /// This method checks if there is a protected site available, 
        /// thus establishing if the protection dll mapping can be applied
        /// without setting it as an allowed ISAP dll.
        /// </summary>
        private bool isThereAProtectedSite()
        {
            // Returns true at the first protected entry in the snapshot, and false for an empty
            // list or one with no protected entry.
            bool result = false;
            // The list is read at start-up, so this reflects protection as it was before this run.
            for (int i=0; i < this.webSiteList.Count; i ++ )
            {
                if(this.webSiteList[i].IsProtectedSite == true)
                {
                    result = true;
                    break;
                }
                
            }
            return result;
        }


        private bool isRootSiteProtected()
        {
            return true;
        }
		
        private void pan_IPRangeTo_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }
		#endregion
    }
}
