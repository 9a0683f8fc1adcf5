/*
 * Appends each message to aaWebLog.txt as a block headed by the local time and date, creating the
 * file if needed.
 */
using System;
using System.IO; 
namespace AuthAnvilConfiguration
{
    class Logger
    {
        public static void WriteToLogFile(string messageToLog)
        {
            // A relative path, so the file lands in the current working directory rather than the
            // program folder.
            using (StreamWriter w = File.AppendText("aaWebLog.txt"))
            {
                Log(messageToLog, w);

                // Close the writer and underlying file.
                w.Close();
            }
        }

        public static void Log(string logMessage, TextWriter w)
        {
            w.Write("\r\nLog Entry : ");
            w.WriteLine("{0} {1}", DateTime.Now.ToLongTimeString(),
                DateTime.Now.ToLongDateString());
            w.WriteLine("  :");
            w.WriteLine("  :{0}", logMessage);
            w.WriteLine("-------------------------------");
            w.Flush(); 
        }



    }
}
