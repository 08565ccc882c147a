/*
 * Runs an update cycle from end to end with local files. It copies msiexec.exe as the offered
 * installer and hashes it. It writes a check-for-updates response that offers 2.1.0 for 2.0.0,
 * then checks for updates, downloads through event callbacks and installs quietly. Each step uses
 * the previous step's result: the response feeds the download, and the download result feeds the
 * install.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using TorroTro;

namespace Examples
{
    /// <summary>
    /// Checks for an update with a local response file, downloads it through BITS and installs it
    /// quietly. The "installer" is the msiexec stand-in, which prints the command line it got.
    /// </summary>
    internal static class TorroTroExample
    {
        public static void Run()
        {
            var folder = Path.Combine(Path.GetTempPath(), "torrotro-example-" + Guid.NewGuid().ToString("N"));
            var offered = Path.Combine(folder, "offered", "DemoSetup.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(offered));
            // The copied msiexec.exe is the file being offered, so its hash and file URI go into
            // the response below.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "msiexec.exe"), offered);
            string hash;
            using (var sha = SHA256.Create())
            using (var file = File.OpenRead(offered))
            {
                // SHA-256 gives 32 bytes, which BitConverter writes as dash-separated uppercase
                // hex; removing the dashes leaves 64 characters for FileHashCode.
                hash = BitConverter.ToString(sha.ComputeHash(file)).Replace("-", "");
            }
            var responseFile = Path.Combine(folder, "updateResponse.xml");
            File.WriteAllText(responseFile,
                "<CheckForUpdatesResult xmlns=\"http://localhost/TorroTro\">" +
                "<NextVersion>2.1.0</NextVersion>" +
                $"<DownloadLink>{new Uri(offered).AbsoluteUri}</DownloadLink>" +
                "<InfoLink>https://www.vendor.example/releasenotes</InfoLink>" +
                $"<FileHashCode>{hash}</FileHashCode></CheckForUpdatesResult>");

            var updater = new Updater();
            // The product reports 2.0.0 while the response offers 2.1.0. ServerEnvironment.Local
            // reads the response from the file URI written above.
            var response = updater.CheckForUpdatesAsync(new ProductInfo("Demo", new Version(2, 0, 0), ServerEnvironment.Local(new Uri(responseFile).AbsoluteUri))).Result;
            Console.Write(response);

            var done = new ManualResetEventSlim();
            DownloadResult result = null;
            // Both handlers set done, so the wait below ends on success or on failure. Only a
            // completed download sets result.
            updater.DownloadCompleted += (s, e) => { result = e.Result; done.Set(); };
            updater.DownloadError += (s, e) => { Console.WriteLine("Download failed: " + e.Result); done.Set(); };
            var progress = new Progress<int>(percent => Console.WriteLine($"Downloaded {percent}%"));
            updater.StartDownloadAsync(new DownloadOptions(folder), response, progress).Wait();
            // The wait is capped at 30 seconds. After a timeout or an error result is still null,
            // and Run returns without installing.
            done.Wait(TimeSpan.FromSeconds(30));
            if (result == null)
            {
                return;
            }
            Console.WriteLine("Downloaded to " + result.InstallerPath);

            Console.WriteLine("Installing with: " + InstallOptions.Quiet);
            updater.InstallUpdate(result, InstallOptions.Quiet);
            // Gives the started installer, which prints the command line it got, three seconds
            // before Run returns.
            Thread.Sleep(3000);
        }
    }
}
