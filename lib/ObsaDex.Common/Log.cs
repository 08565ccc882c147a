using System;
using System.Diagnostics;

namespace ObsaDex.Logging
{
    /// <summary>
    /// The product's log, written through System.Diagnostics.Trace (listeners come from the
    /// host's config).
    /// </summary>
    public static class Log
    {
        public static void Verbose(string message) => Trace.WriteLine(message, "Verbose");

        public static void Info(string message) => Trace.TraceInformation(message);

        public static void Warning(string message) => Trace.TraceWarning(message);

        public static void Exception(Exception exception) => Trace.TraceError(exception.ToString());
    }
}
