/*
 * Appends one line per message to Updater.log in the updater folder, as an invariant sortable
 * timestamp, the level and the text, creating the folder first when it is missing.
 */
using System;
using System.Globalization;
using System.IO;

namespace TorroTroUtilities
{
    /// <summary>
    /// The updater's log, Updater.log beside its settings file.
    /// </summary>
    public static class Logging
    {
        private static readonly object Lock = new object();

        public static void Info(string message) => Write("INFO", message);

        public static void Warning(string message) => Write("WARNING", message);

        public static void Error(string message) => Write("ERROR", message);

        public static void Exception(Exception exception) => Write("EXCEPTION", exception.ToString());

        private static void Write(string level, string message)
        {
            // Serializes writers within this process, so lines from other threads, such as a
            // download task, neither interleave nor collide on the file.
            lock (Lock)
            {
                Directory.CreateDirectory(SettingFileHelper.UpdaterFolder);
                File.AppendAllText(Path.Combine(SettingFileHelper.UpdaterFolder, "Updater.log"),
                    $"{DateTime.Now.ToString("s", CultureInfo.InvariantCulture)} {level} {message}{Environment.NewLine}");
            }
        }
    }
}
