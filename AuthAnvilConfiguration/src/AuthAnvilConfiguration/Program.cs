namespace AuthAnvilConfiguration
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Main function for the Authanvil Configuration Tool
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The current process appears in this list too, so a count above one means another
            // copy with this process name is already running.
            Process[] instances = Process.GetProcessesByName("AuthAnvilConfigurationTool");
            // A second copy exits silently, without showing any window.
            if (instances.Length > 1)
                //instances number is greater than 1. That means there is having more than like this. now we come out 
                //so that only one instance will open.
                return;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Shows the wait cursor while the main form loads.
            Cursor.Current = Cursors.WaitCursor;
            Application.Run(new Form1());
        }
    }
}
