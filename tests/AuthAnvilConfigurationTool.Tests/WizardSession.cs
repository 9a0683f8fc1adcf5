using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using AuthAnvilConfiguration;
using Microsoft.Win32;

namespace AuthAnvilConfigurationTool.Tests
{
    /// <summary>
    /// Runs the real Form1 on its own UI thread (under Xvfb) against a registry in a temp folder and a
    /// fresh copy of the sample IIS configuration, and drives it through its controls.
    /// </summary>
    internal sealed class WizardSession : IDisposable
    {
        public const string ConfigKey = @"SOFTWARE\IxmeRix\AuthAnvilWebLogon\Config";
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "aa-wizard-tests-" + Guid.NewGuid().ToString("N"));
        private static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
        private readonly ManualResetEvent started = new ManualResetEvent(false);
        private readonly Thread thread;
        private Form1 form;
        private IAsyncResult pendingClick;

        static WizardSession()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        }

        /// <summary>
        /// Each session starts from an empty agent key and the sample IIS configuration.
        /// </summary>
        public static string FreshMachine()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\IxmeRix", false);
            string dir = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string config = Path.Combine(dir, "applicationHost.config");
            File.Copy(Path.Combine(RepositoryRoot, "stubs/Microsoft.Web.Administration/applicationHost.config"), config);
            Environment.SetEnvironmentVariable("IIS_APPHOST_CONFIG", config);
            return dir;
        }

        public WizardSession(IPrincipal principal = null)
        {
            thread = new Thread(() =>
            {
                if (principal != null)
                {
                    Thread.CurrentPrincipal = principal;
                }
                form = new Form1();
                form.Shown += delegate { started.Set(); };
                Application.Run(form);
                started.Set();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public bool WaitShown()
        {
            return started.WaitOne(TimeSpan.FromSeconds(60)) && thread.IsAlive;
        }

        public bool Ended(int seconds = 30)
        {
            return thread.Join(TimeSpan.FromSeconds(seconds));
        }

        public T Get<T>(Func<T> read)
        {
            WaitForPendingClick();
            return (T)form.Invoke(read);
        }

        public void Do(Action action)
        {
            WaitForPendingClick();
            form.Invoke(action);
        }

        /// <summary>
        /// A click made with ClickAsync has finished once its handler, message box included, has
        /// returned; what the test does next waits for that.
        /// </summary>
        private void WaitForPendingClick()
        {
            if (pendingClick != null)
            {
                pendingClick.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30));
                pendingClick = null;
            }
        }

        public T Control<T>(string name) where T : Control
        {
            return Get(() => (T)form.Controls.Find(name, true).Single());
        }

        public void Click(string name)
        {
            Button button = Control<Button>(name);
            Do(() => button.PerformClick());
        }

        /// <summary>
        /// Clicks a button whose handler opens a message box, without waiting for it.
        /// </summary>
        public void ClickAsync(string name)
        {
            Button button = Control<Button>(name);
            pendingClick = form.BeginInvoke((Action)(() => button.PerformClick()));
        }

        /// <summary>
        /// Waits for the message box with that caption and answers it with the named button.
        /// </summary>
        public static void Answer(string caption, string buttonText)
        {
            DateTime deadline = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < deadline)
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is Form1) && f.IsHandleCreated && f.Text == caption);
                if (box != null)
                {
                    box.Invoke((Action)(() => box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == buttonText).PerformClick()));
                    return;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No message box '" + caption + "'");
        }

        public void Dispose()
        {
            if (thread.IsAlive && form != null && form.IsHandleCreated)
            {
                form.BeginInvoke((Action)(() => Application.ExitThread()));
            }
            thread.Join(TimeSpan.FromSeconds(30));
        }
    }
}
