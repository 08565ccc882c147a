using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ObsaDex.Tests.Common
{
    /// <summary>Runs a built program under Mono, as its users start it.</summary>
    internal static class MonoRun
    {
        public static string BinDir => AppDomain.CurrentDomain.BaseDirectory;

        public static string NewTempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "obsadex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static (int ExitCode, string Output) Run(string exe, string args, IDictionary<string, string> env = null, int timeoutMs = 60000)
        {
            var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(BinDir, exe)}\" {args}")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var pair in env ?? new Dictionary<string, string>())
            {
                psi.EnvironmentVariables[pair.Key] = pair.Value;
            }
            using (var process = Process.Start(psi))
            {
                var stderr = process.StandardError.ReadToEndAsync();
                var stdout = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill();
                    throw new TimeoutException(exe + " " + args);
                }
                return (process.ExitCode, stdout + stderr.Result);
            }
        }
    }
}
