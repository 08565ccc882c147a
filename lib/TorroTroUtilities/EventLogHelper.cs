using System;
using System.Diagnostics;

namespace TorroTroUtilities
{
    /// <summary>
    /// Writes to the Windows event log under the updater's source; each entry also goes to the log file.
    /// </summary>
    public static class EventLogHelper
    {
        private const string Source = "ObsaDex Updater";

        public static void WriteTypeEntry(Exception exception, EventLogEntryType type)
        {
            WriteTypeEntry(exception.ToString(), type);
        }

        public static void WriteTypeEntry(string message, EventLogEntryType type)
        {
            Logging.Info($"Event log ({type}): {message}");
            EventLog.WriteEntry(Source, message, type);
        }
    }
}
