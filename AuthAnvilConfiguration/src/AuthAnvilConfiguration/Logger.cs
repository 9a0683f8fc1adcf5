namespace AuthAnvilConfiguration
{
    using System;
    using System.IO;

    class Logger
    {
        /// <summary>
        /// Writes a log file to the local directory
        /// </summary>
        /// <param name="messageToLog">a string to write to the log file</param>
        public static void WriteToLogFile(string messageToLog)
        {
            // File.AppendText creates aaWebLog.txt if it is absent and otherwise appends. The name
            // is relative, so the file lands in the process's current working directory.
            using (StreamWriter w = File.AppendText("aaWebLog.txt"))
            {
                Log(messageToLog, w);
                // Close the writer and underlying file.
                w.Close();
            }
        }

        /// <summary>
        /// Kicks off the log file writing process
        /// </summary>
        /// <param name="logMessage">A string to stick inside of the log file</param>
        /// <param name="w">The writer being used to write a log file</param>
        public static void Log(string logMessage, TextWriter w)
        {
            // Each entry opens with a blank line and ends with a dashed rule, so consecutive
            // entries stay visually separate in the file.
            w.Write("\r\nLog Entry : ");
            // Date and time use the current culture's long formats, so the entry text varies with
            // the machine's regional settings.
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
            w.WriteLine("  :");
            w.WriteLine("  :{0}", logMessage);
            w.WriteLine("-------------------------------");
            // Update the underlying file.
            w.Flush();
        }
    }
}
