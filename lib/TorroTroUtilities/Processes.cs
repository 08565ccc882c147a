using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TorroTroUtilities
{
    public static class ProcessHelpers
    {
        /// <summary>
        /// True when a process of the executable's name runs, e.g. "C:\App\Editor.exe" looks for "Editor".
        /// </summary>
        public static bool IsRunning(string exePath)
        {
            var name = Path.GetFileNameWithoutExtension(exePath.Split('\\', '/').Last());
            return Process.GetProcessesByName(name).Any();
        }
    }

    public class ProcessHandler
    {
        /// <summary>
        /// Starts the program, waits for it to end and returns its exit code. As on Windows, a file
        /// named without an extension is looked for as an .exe.
        /// </summary>
        public int OpenProcess(string file, string arguments)
        {
            var startInfo = new ProcessStartInfo(Path.HasExtension(file) ? file : file + ".exe", arguments) { UseShellExecute = false };
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }

    public static class UpdaterHelpers
    {
        /// <summary>
        /// Starts the restart reminder from the updater's folder, without waiting for it.
        /// </summary>
        public static void LaunchUpdaterRestartUtility()
        {
            var folder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            Process.Start(new ProcessStartInfo(Path.Combine(folder, "FenraTix.exe")) { UseShellExecute = false });
        }
    }

    public static class ScheduledTasks
    {
        private const string TaskName = "ObsaDex Updater";

        /// <summary>
        /// Deletes the updater's task through the Task Scheduler's command-line tool.
        /// </summary>
        public static void DeleteScheduledTaskForUpdater()
        {
            new ProcessHandler().OpenProcess("schtasks", $"/Delete /TN \"{TaskName}\" /F");
        }
    }
}
