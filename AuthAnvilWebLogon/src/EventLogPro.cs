namespace AuthAnvilWebLogon
{
   /// <summary>
   /// Writes to the Windows Event Log using the source, ID and log name below. The defaults apply
   /// when the properties are not set.
   /// </summary>
   class EventLogPro
    {
        /// <summary>
        /// Set the value for the Event Log Source. This value identifies
        /// the source of the event log messages as be emitted from the feature.
        /// 
        /// Defaults to "AuthAnvil Web Logon Agent"
        /// </summary>
        public string EventSource
        {
            set
            {
                eventSource = value;
            }
            get
            {
                return eventSource;
            }
        }
        
        /// <summary>
        /// Set the value for the Event Log ID. The event log id is the specific
        /// log id value that the underlying library will inject into the event
        /// log.
        /// 
        /// Default should be the AuthAnvil defined value "42"
        /// </summary>
        public int EventID
        {
            set
            {
                eventID = value;
            }
            get
            {
                return eventID;
            }
        }

        /// <summary>
        /// Set the value for the Event Log Name. If the event 
        /// source does not already exist, this parameter is used
        /// to inform the underlying library which event log
        /// to create the source into.
        /// 
        /// Default should be "Application"
        /// </summary>
        public string EventLogName
        {
            set
            {
                eventLogName = value;
            }
            get
            {
                return eventLogName;
            }
        }

        /// <summary>
        /// Writes the desired entry into the Windows Event Log.
        /// 
        /// STEP 1: Check to see if the target event source is present on the
        /// local machine. If the event source is not present on the local
        /// machine, a new source is created in the configured event log.
        /// STEP 2: Write an entry to the Event Viewer using the diagnostics API's
        /// included in the .NET framework, with the entry type chosen by eventType.
        /// </summary>
        /// <param name="eventToLog"></param>
        public void WriteToApplicationEventLog(string eventToLog, int eventType)
        {
            // check to see if the event source already exists and create it
            // if it doesn't
            if (!System.Diagnostics.EventLog.SourceExists(eventSource))
            {
                // SourceExists searches every log and can throw SecurityException without
                // administrative rights; nothing here catches it. A new source is bound to
                // eventLogName. A source that already exists keeps the log it was registered to.
                System.Diagnostics.EventLog.CreateEventSource(eventSource, eventLogName);
            }

            // write the event into the event log
            switch (eventType)
            {
                // eventType maps 1 to Error, 2 to FailureAudit, 3 to Information, 4 to
                // SuccessAudit and 5 to Warning; any other value falls back to Information.
                case 1:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.Error, eventID);
                    break;
                case 2:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.FailureAudit, eventID);
                    break;
                case 3:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.Information, eventID);
                    break;
                case 4:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.SuccessAudit, eventID);
                    break;
                case 5:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.Warning, eventID);
                    break;
                default:
                    System.Diagnostics.EventLog.WriteEntry(eventSource, eventToLog, System.Diagnostics.EventLogEntryType.Information, eventID);
                    break;
            }
        }

        private string eventSource = "AuthAnvil Web Logon Agent";
        private int eventID = 42;
        private string eventLogName = "Application";
    }
}
