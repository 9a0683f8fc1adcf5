// STAND-IN for the Gui.Wizard wizard control library, which no package registry serves. Own code written
// from the configuration wizard's calls, holding only the members it uses: a Wizard with Back, Next and
// Cancel buttons that walks its Pages, raising each WizardPage's Close and Show events; a Header and an
// InfoPage that show an image, a title and a text.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    public delegate void PageEventHandler(object sender, PageEventArgs e);

    /// <summary>
    /// Page holds the page the wizard goes to; a handler may change it.
    /// </summary>
    public class PageEventArgs : EventArgs
    {
        public PageEventArgs(WizardPage page)
        {
            Page = page;
        }

        public WizardPage Page { get; set; }
    }

    public class PageCollection : Collection<WizardPage>
    {
        public void AddRange(WizardPage[] pages)
        {
            foreach (WizardPage page in pages)
            {
                Add(page);
            }
        }
    }

    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }

        public event EventHandler ShowFromNext;
        public event EventHandler ShowFromBack;
        public event PageEventHandler CloseFromNext;
        public event PageEventHandler CloseFromBack;

        internal void RaiseShow(bool fromNext)
        {
            EventHandler handler = fromNext ? ShowFromNext : ShowFromBack;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void RaiseClose(bool fromNext, PageEventArgs e)
        {
            PageEventHandler handler = fromNext ? CloseFromNext : CloseFromBack;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    public class Wizard : UserControl
    {
        private readonly Button btnBack = new Button { Name = "btnBack", Text = "< Back" };
        private readonly Button btnNext = new Button { Name = "btnNext", Text = "Next >" };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel" };
        private WizardPage activePage;

        public Wizard()
        {
            Pages = new PageCollection();
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnNext, btnBack });
            buttons.Layout += delegate
            {
                int x = buttons.ClientSize.Width;
                foreach (Button button in new[] { btnCancel, btnNext, btnBack })
                {
                    x -= button.Width + 8;
                    button.Location = new Point(x, (buttons.ClientSize.Height - button.Height) / 2);
                }
            };
            Controls.Add(buttons);
            btnBack.Click += delegate { Step(false); };
            btnNext.Click += delegate { Step(true); };
            btnCancel.Click += delegate { Cancel(); };
        }

        public PageCollection Pages { get; private set; }

        public bool NextEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value; }
        }

        public event CancelEventHandler CloseFromCancel;

        /// <summary>
        /// The first page shows before the Load handlers run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // Under Mono a docked control keeps the size that the form's font scaling gave it.
            if (Dock == DockStyle.Fill && Parent != null)
            {
                BeginInvoke((Action)(() => Bounds = Parent.DisplayRectangle));
            }
            if (Pages.Count > 0)
            {
                Activate(Pages[0]);
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// The current page's Close event names the neighbouring page; the page its handlers leave in
        /// e.Page is shown and gets its Show event. Next on the last page or a finish page finishes:
        /// e.Page starts null, and the form closes unless a handler names a page.
        /// </summary>
        private void Step(bool forward)
        {
            int index = Pages.IndexOf(activePage) + (forward ? 1 : -1);
            bool finishing = forward && IsFinishing();
            PageEventArgs e = new PageEventArgs(finishing || index < 0 || index >= Pages.Count ? null : Pages[index]);
            activePage.RaiseClose(forward, e);
            if (e.Page != null)
            {
                Activate(e.Page);
                e.Page.RaiseShow(forward);
            }
            else if (finishing)
            {
                CloseForm();
            }
        }

        private void Cancel()
        {
            CancelEventArgs e = new CancelEventArgs();
            if (CloseFromCancel != null)
            {
                CloseFromCancel(this, e);
            }
            if (!e.Cancel)
            {
                CloseForm();
            }
        }

        private void Activate(WizardPage page)
        {
            activePage = page;
            foreach (WizardPage other in Pages)
            {
                other.Visible = other == page;
            }
            page.BringToFront();
            btnBack.Enabled = Pages.IndexOf(page) > 0;
            btnNext.Text = IsFinishing() ? "Finish" : "Next >";
        }

        private bool IsFinishing()
        {
            return activePage.IsFinishPage || Pages.IndexOf(activePage) == Pages.Count - 1;
        }

        private void CloseForm()
        {
            Form form = FindForm();
            if (form != null)
            {
                form.Close();
            }
        }
    }

    /// <summary>
    /// The band at the top of a page: title, description and an image on the right.
    /// </summary>
    public class Header : UserControl
    {
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Right, Width = 64, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 22, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label description = new Label { Dock = DockStyle.Fill, Padding = new Padding(16, 0, 0, 0) };

        public Header()
        {
            Controls.AddRange(new Control[] { description, title, picture });
        }

        public string Title
        {
            get { return title.Text; }
            set { title.Text = value; }
        }

        public string Description
        {
            get { return description.Text; }
            set { description.Text = value; }
        }

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }
    }

    /// <summary>
    /// A welcome or completion page: an image on the left, a title and a text.
    /// </summary>
    public class InfoPage : UserControl
    {
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Left, Width = 164, SizeMode = PictureBoxSizeMode.StretchImage };
        private readonly Label pageTitle = new Label { Dock = DockStyle.Top, Height = 64, Font = new Font(SystemFonts.DefaultFont.FontFamily, 12, FontStyle.Bold) };
        private readonly Label pageText = new Label { Dock = DockStyle.Fill };

        public InfoPage()
        {
            Controls.AddRange(new Control[] { pageText, pageTitle, picture });
        }

        public string PageTitle
        {
            get { return pageTitle.Text; }
            set { pageTitle.Text = value; }
        }

        public string PageText
        {
            get { return pageText.Text; }
            set { pageText.Text = value; }
        }

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }
    }
}
